// Stand-in for the CommunityToolkit.Maui package (not served here): only the members MyDay calls.
namespace CommunityToolkit.Maui.Core;

public enum ToastDuration
{
    Short,
}

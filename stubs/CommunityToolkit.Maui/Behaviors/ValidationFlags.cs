// Stand-in for the CommunityToolkit.Maui package (not served here): only the members MyDay calls.
namespace CommunityToolkit.Maui.Behaviors;

[Flags]
public enum ValidationFlags
{
    ValidateOnValueChanged = 1,
}

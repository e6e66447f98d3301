// Stand-in for the Syncfusion.Maui.Core package (not served here): only the members MyDay calls.
namespace Syncfusion.Maui.Core;

// Filled: a square container. Outlined: a container with corners rounded by OutlineCornerRadius.
public enum ContainerType
{
    Filled,
    Outlined,
}

// Stand-in for the CommunityToolkit.Maui package (not served here): only the members MyDay calls.
namespace CommunityToolkit.Maui.Behaviors;

// Valid when the text is at least MinimumLength characters long.
public class TextValidationBehavior : ValidationBehavior
{
    public int MinimumLength { get; set; }

    private protected override bool IsValid(object? value) => (value?.ToString() ?? string.Empty).Length >= MinimumLength;
}

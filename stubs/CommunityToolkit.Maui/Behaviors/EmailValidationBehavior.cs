// Stand-in for the CommunityToolkit.Maui package (not served here): only the members MyDay calls.
using System.Text.RegularExpressions;

namespace CommunityToolkit.Maui.Behaviors;

// Valid when the text has the form name@domain.tld.
public class EmailValidationBehavior : ValidationBehavior
{
    private protected override bool IsValid(object? value) =>
        Regex.IsMatch(value?.ToString() ?? string.Empty, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
}

// Stand-in for the CommunityToolkit.Maui package (not served here): only the members MyDay calls.
using System.Globalization;

namespace CommunityToolkit.Maui.Behaviors;

// Valid when the text is a number from MinimumValue to MaximumValue.
public class NumericValidationBehavior : ValidationBehavior
{
    public double MinimumValue { get; set; } = double.NegativeInfinity;

    public double MaximumValue { get; set; } = double.PositiveInfinity;

    private protected override bool IsValid(object? value) =>
        double.TryParse(value?.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out var number)
        && number >= MinimumValue
        && number <= MaximumValue;
}

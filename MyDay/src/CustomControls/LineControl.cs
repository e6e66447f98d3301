namespace MyDay.CustomControls;

/// <summary>
/// The thin line beside a todo in the list, drawn while StrikeThrough (the todo is done) is true.
/// </summary>
public class LineControl : BoxView
{
    public static readonly BindableProperty StrikeThroughProperty = BindableProperty.Create(nameof(StrikeThrough), typeof(bool), typeof(LineControl), false,
        propertyChanged: (bindable, _, newValue) => ((LineControl)bindable).IsVisible = (bool)newValue);

    public LineControl()
    {
        Color = Color.FromArgb("#FF1E90FF");
        WidthRequest = 5;
        IsVisible = false;
    }

    public bool StrikeThrough
    {
        get => (bool)GetValue(StrikeThroughProperty);
        set => SetValue(StrikeThroughProperty, value);
    }
}

// Stand-in for the CommunityToolkit.Maui package (not served here): only the members MyDay calls.
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Behaviors;

// Validates Value and gives the view it is attached to ValidStyle or InvalidStyle.
public abstract class ValidationBehavior : Behavior<VisualElement>
{
    public static readonly BindableProperty ValueProperty =
        BindableProperty.Create(nameof(Value), typeof(object), typeof(ValidationBehavior), propertyChanged: OnValueChanged);

    VisualElement? view;

    public object? Value
    {
        get => GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public ValidationFlags Flags { get; set; }

    public Style? ValidStyle { get; set; }

    public Style? InvalidStyle { get; set; }

    private protected abstract bool IsValid(object? value);

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        view = bindable;
        // A behaviour does not inherit its view's BindingContext; follow it so bindings on Value work.
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += OnViewBindingContextChanged;
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        bindable.BindingContextChanged -= OnViewBindingContextChanged;
        view = null;
        base.OnDetachingFrom(bindable);
    }

    void OnViewBindingContextChanged(object? sender, EventArgs e) => BindingContext = view?.BindingContext;

    static void OnValueChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var behavior = (ValidationBehavior)bindable;
        if (behavior.view is null || !behavior.Flags.HasFlag(ValidationFlags.ValidateOnValueChanged))
            return;

        var style = behavior.IsValid(newValue) ? behavior.ValidStyle : behavior.InvalidStyle;
        if (style is not null)
            behavior.view.Style = style;
    }
}

// Stand-in for the Syncfusion.Maui.Core package (not served here): only the members MyDay calls.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Core;

// Frames its Content (an Entry or Editor) in a container, with a hint label that sits over the empty field and
// floats above it once the field has focus or text, an error label showing ErrorText while HasError is true, and
// an optional Show/Hide toggle for a password Entry.
public class SfTextInputLayout : ContentView
{
    public static readonly BindableProperty HintProperty = Create(nameof(Hint), typeof(string), null);
    public static readonly BindableProperty ShowHintProperty = Create(nameof(ShowHint), typeof(bool), true);
    public static readonly BindableProperty IsHintAlwaysFloatedProperty = Create(nameof(IsHintAlwaysFloated), typeof(bool), false);
    public static readonly BindableProperty EnableHintAnimationProperty = Create(nameof(EnableHintAnimation), typeof(bool), true);
    public static readonly BindableProperty HintLabelStyleProperty = Create(nameof(HintLabelStyle), typeof(LabelStyle), null);
    public static readonly BindableProperty ErrorTextProperty = Create(nameof(ErrorText), typeof(string), null);
    public static readonly BindableProperty HasErrorProperty = Create(nameof(HasError), typeof(bool), false);
    public static readonly BindableProperty ErrorLabelStyleProperty = Create(nameof(ErrorLabelStyle), typeof(LabelStyle), null);
    public static readonly BindableProperty ContainerTypeProperty = Create(nameof(ContainerType), typeof(ContainerType), ContainerType.Filled);
    // A Color given here (e.g. a Color resource in a style) becomes a SolidColorBrush through Brush's implicit conversion.
    public static readonly BindableProperty ContainerBackgroundProperty = Create(nameof(ContainerBackground), typeof(Brush), null);
    public static readonly BindableProperty StrokeProperty = Create(nameof(Stroke), typeof(Color), Colors.Gray);
    public static readonly BindableProperty FocusedStrokeThicknessProperty = Create(nameof(FocusedStrokeThickness), typeof(double), 2d);
    public static readonly BindableProperty UnfocusedStrokeThicknessProperty = Create(nameof(UnfocusedStrokeThickness), typeof(double), 1d);
    public static readonly BindableProperty OutlineCornerRadiusProperty = Create(nameof(OutlineCornerRadius), typeof(double), 4d);
    public static readonly BindableProperty EnablePasswordVisibilityToggleProperty = Create(nameof(EnablePasswordVisibilityToggle), typeof(bool), false);

    readonly Label hintLabel = new() { InputTransparent = true, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(12, 0) };
    readonly Label errorLabel = new() { Margin = new Thickness(12, 2, 12, 0) };
    readonly Label passwordToggle = new() { VerticalOptions = LayoutOptions.Center, Margin = new Thickness(8, 0, 12, 0) };
    readonly Border container = new() { Padding = new Thickness(4) };
    View? content;
    bool hintFloated;

    public SfTextInputLayout()
    {
        var toggleTap = new TapGestureRecognizer();
        toggleTap.Tapped += (_, _) => TogglePassword();
        passwordToggle.GestureRecognizers.Add(toggleTap);
        Grid.SetColumn(passwordToggle, 1);
        container.Content = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
            Children = { new ContentPresenter(), passwordToggle },
        };
        Grid.SetRow(container, 1);
        Grid.SetRow(errorLabel, 2);
        var layout = new Grid
        {
            RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) },
            Children = { container, hintLabel, errorLabel },
        };
        ControlTemplate = new ControlTemplate(() => layout);
        Refresh();
    }

    public string? Hint { get => (string?)GetValue(HintProperty); set => SetValue(HintProperty, value); }
    public bool ShowHint { get => (bool)GetValue(ShowHintProperty); set => SetValue(ShowHintProperty, value); }
    public bool IsHintAlwaysFloated { get => (bool)GetValue(IsHintAlwaysFloatedProperty); set => SetValue(IsHintAlwaysFloatedProperty, value); }
    public bool EnableHintAnimation { get => (bool)GetValue(EnableHintAnimationProperty); set => SetValue(EnableHintAnimationProperty, value); }
    public LabelStyle? HintLabelStyle { get => (LabelStyle?)GetValue(HintLabelStyleProperty); set => SetValue(HintLabelStyleProperty, value); }
    public string? ErrorText { get => (string?)GetValue(ErrorTextProperty); set => SetValue(ErrorTextProperty, value); }
    public bool HasError { get => (bool)GetValue(HasErrorProperty); set => SetValue(HasErrorProperty, value); }
    public LabelStyle? ErrorLabelStyle { get => (LabelStyle?)GetValue(ErrorLabelStyleProperty); set => SetValue(ErrorLabelStyleProperty, value); }
    public ContainerType ContainerType { get => (ContainerType)GetValue(ContainerTypeProperty); set => SetValue(ContainerTypeProperty, value); }
    public Brush? ContainerBackground { get => (Brush?)GetValue(ContainerBackgroundProperty); set => SetValue(ContainerBackgroundProperty, value); }
    public Color Stroke { get => (Color)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
    public double FocusedStrokeThickness { get => (double)GetValue(FocusedStrokeThicknessProperty); set => SetValue(FocusedStrokeThicknessProperty, value); }
    public double UnfocusedStrokeThickness { get => (double)GetValue(UnfocusedStrokeThicknessProperty); set => SetValue(UnfocusedStrokeThicknessProperty, value); }
    public double OutlineCornerRadius { get => (double)GetValue(OutlineCornerRadiusProperty); set => SetValue(OutlineCornerRadiusProperty, value); }
    public bool EnablePasswordVisibilityToggle { get => (bool)GetValue(EnablePasswordVisibilityToggleProperty); set => SetValue(EnablePasswordVisibilityToggleProperty, value); }

    static BindableProperty Create(string name, Type type, object? defaultValue) =>
        BindableProperty.Create(name, type, typeof(SfTextInputLayout), defaultValue, propertyChanged: (b, _, _) => ((SfTextInputLayout)b).Refresh());

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName != ContentProperty.PropertyName)
            return;

        if (content is not null)
        {
            content.Focused -= OnContentChanged;
            content.Unfocused -= OnContentChanged;
            if (content is InputView oldInput)
                oldInput.TextChanged -= OnContentChanged;
        }
        content = Content;
        if (content is not null)
        {
            content.Focused += OnContentChanged;
            content.Unfocused += OnContentChanged;
            if (content is InputView newInput)
                newInput.TextChanged += OnContentChanged;
        }
        Refresh();
    }

    void OnContentChanged(object? sender, EventArgs e) => Refresh();

    void TogglePassword()
    {
        if (content is Entry entry)
            entry.IsPassword = !entry.IsPassword;
        Refresh();
    }

    void Refresh()
    {
        var focused = content?.IsFocused == true;
        var floated = IsHintAlwaysFloated || focused || !string.IsNullOrEmpty((content as InputView)?.Text);

        hintLabel.Text = Hint;
        hintLabel.IsVisible = ShowHint && !string.IsNullOrEmpty(Hint);
        Grid.SetRow(hintLabel, floated ? 0 : 1);
        ApplyStyle(hintLabel, HintLabelStyle);
        // Fade the hint in as it floats; without a handler it is on no screen and MAUI cannot animate it.
        if (floated && !hintFloated && EnableHintAnimation && hintLabel.Handler is not null)
        {
            hintLabel.Opacity = 0;
            _ = hintLabel.FadeToAsync(1, 150);
        }
        hintFloated = floated;

        errorLabel.Text = ErrorText;
        errorLabel.IsVisible = HasError;
        ApplyStyle(errorLabel, ErrorLabelStyle);

        container.Background = ContainerBackground;
        container.Stroke = Stroke;
        container.StrokeThickness = focused ? FocusedStrokeThickness : UnfocusedStrokeThickness;
        container.StrokeShape = ContainerType == ContainerType.Outlined
            ? new RoundRectangle { CornerRadius = OutlineCornerRadius }
            : new Rectangle();

        var passwordEntry = content as Entry;
        passwordToggle.IsVisible = EnablePasswordVisibilityToggle && passwordEntry is not null;
        // The toggle here is the word Show or Hide rather than the eye icon Syncfusion's control
        // draws: Show while the Entry masks its text, Hide once the text is visible.
        passwordToggle.Text = passwordEntry?.IsPassword == false ? "Hide" : "Show";
    }

    static void ApplyStyle(Label label, LabelStyle? style)
    {
        if (style?.TextColor is { } color)
            label.TextColor = color;
        else
            label.ClearValue(Label.TextColorProperty);
    }
}

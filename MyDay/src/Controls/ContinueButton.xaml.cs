/*
 * A reusable "continue" button view that exposes bindable text, colors, alignment, icon, image and
 * busy state, and binds its inner content to itself so that content reads those values. Both the
 * click and tap handlers forward to one Clicked event, and they stay silent while IsWorking is
 * true.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace MyDay.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ContinueButton : ContentView
{
    /// <summary>
    /// Defaults to "Continue" when nothing is set or bound.
    /// </summary>
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(ContinueButton), "Continue", BindingMode.OneWay);
    public string Text
    {
        get { return (string)GetValue(TextProperty); }
        set { SetValue(TextProperty, value); }
    }

    /// <summary>
    /// Defaults to false; while true, both handlers drop the interaction instead of raising
    /// Clicked.
    /// </summary>
    public static readonly BindableProperty IsWorkingProperty =
        BindableProperty.Create(nameof(IsWorking), typeof(bool), typeof(ContinueButton), defaultValue: false, BindingMode.OneWay);
    public bool IsWorking
    {
        get { return (bool)GetValue(IsWorkingProperty); }
        set { SetValue(IsWorkingProperty, value); }
    }

    static readonly BindableProperty ButtonBackgroundColorProperty =
        BindableProperty.Create(nameof(ButtonBackgroundColor), typeof(Color), typeof(ContinueButton), Colors.Transparent, BindingMode.OneWay);
    public Color ButtonBackgroundColor
    {
        get { return (Color)GetValue(ButtonBackgroundColorProperty); }
        set { SetValue(ButtonBackgroundColorProperty, value); }
    }

    /// <summary>
    /// White by default, paired with a transparent background default.
    /// </summary>
    static readonly BindableProperty TextColorProperty =
        BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ContinueButton), Colors.White, BindingMode.OneWay);
    public Color TextColor
    {
        get { return (Color)GetValue(TextColorProperty); }
        set { SetValue(TextColorProperty, value); }
    }

    static readonly BindableProperty HorizontalTextAlignmentProperty =
        BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(ContinueButton), defaultValue: TextAlignment.Center, BindingMode.OneWay);
    public TextAlignment HorizontalTextAlignment
    {
        get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
        set { SetValue(HorizontalTextAlignmentProperty, value); }
    }

    /// <summary>
    /// Defaults to Forward for Icon and None for Image, so a bare button shows the forward icon
    /// without an image.
    /// </summary>
    static readonly BindableProperty IconProperty =
        BindableProperty.Create(nameof(Icon), typeof(ActionButtonIcon), typeof(ContinueButton), ActionButtonIcon.Forward, BindingMode.OneWay);
    public ActionButtonIcon Icon
    {
        get { return (ActionButtonIcon)GetValue(IconProperty); }
        set { SetValue(IconProperty, value); }
    }

    static readonly BindableProperty ImageProperty =
        BindableProperty.Create(nameof(Image), typeof(ActionButtonImage), typeof(ContinueButton), ActionButtonImage.None, BindingMode.OneWay);
    public ActionButtonImage Image
    {
        get { return (ActionButtonImage)GetValue(ImageProperty); }
        set { SetValue(ImageProperty, value); }
    }

    /// <summary>
    /// The sender is this control, and the args are passed through unchanged, so subscribers may
    /// receive either a plain EventArgs or a TappedEventArgs.
    /// </summary>
    public event EventHandler? Clicked;

    public ContinueButton()
    {
        InitializeComponent();
        // Content exists only after InitializeComponent, and setting its context here makes
        // bindings inside it resolve against this control, while the control's own BindingContext
        // still comes from its parent.
        Content.BindingContext = this;
    }

    void Btn_Clicked(object sender, System.EventArgs e)
    {
        if (!IsWorking)
        {
            Clicked?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Same IsWorking guard as the click handler.
    /// </summary>
    void Btn_Tapped(object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        if (!IsWorking)
        {
            Clicked?.Invoke(this, e);
        }
    }
}

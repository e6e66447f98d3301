/*
 * Builds the one-time-code bottom sheet for password recovery in code. The sheet shows the email
 * held in RecoveryVM.Email and binds the code entry and its validation two-way to RecoveryVM.Code.
 * Typing runs ValidateCode, the back button goes to GoBackToForgotPass and the forward button runs
 * VerifyResetCode. Resources are read through FindTemplateResource, page first and application
 * second.
 */
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using MyDay.Controls;
using Syncfusion.Maui.Core;

namespace MyDay;

public partial class WelcomePage : ContentPage
{
    /// <summary>
    /// Returns a new Grid on each call; the outer grid has no row definitions, so it holds the
    /// three-row layout grid as its only child.
    /// </summary>
    private Grid LoadVerificationCodeTemplate()
    {
        var sheetGrid = new Grid();
        sheetGrid.Padding = new Thickness(24d);
        sheetGrid.BackgroundColor = (Color)FindTemplateResource("PrimaryBG");
        sheetGrid.Style = (Style)FindTemplateResource("BottomSheetDialogGridStyle");

        var layoutGrid = new Grid();
        // Row 0 holds the back button, row 1 is a fixed 16-unit gap and row 2 takes the rest for
        // the form.
        layoutGrid.RowDefinitions = new RowDefinitionCollection(
            new RowDefinition(GridLength.Auto),
            new RowDefinition(new GridLength(16d)),
            new RowDefinition(GridLength.Star));

        var backButton = new ImageButton();
        backButton.Clicked += GoBackToForgotPass;
        backButton.HeightRequest = 20d;
        backButton.HorizontalOptions = LayoutOptions.Start;
        backButton.Source = ImageSource.FromFile("back_red.png");
        backButton.VerticalOptions = LayoutOptions.Start;
        layoutGrid.Children.Add(backButton);

        var content = new VerticalStackLayout();
        // Placed in row 2 below the gap; the back button stays in the default row 0.
        Grid.SetRow(content, 2);
        content.Margin = new Thickness(0d, 16d, 0d, 0d);
        content.Spacing = 24d;

        var verificationLabel = new Label();
        verificationLabel.FontFamily = (string)FindTemplateResource("HVMedium");
        verificationLabel.FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label));
        verificationLabel.Text = "Verification";
        verificationLabel.TextColor = Color.FromArgb("#C1C1C1");
        content.Children.Add(verificationLabel);

        var otpValidationLayout = new VerticalStackLayout();

        var otpLabel = new Label();
        otpLabel.FontFamily = (string)FindTemplateResource("HVMedium");
        otpLabel.FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label));
        otpLabel.Text = "Enter OTP";
        otpValidationLayout.Children.Add(otpLabel);

        var otpInfoLabel = new Label();
        otpInfoLabel.FontFamily = (string)FindTemplateResource("HVMedium");
        otpInfoLabel.FontSize = Device.GetNamedSize(NamedSize.Caption, otpInfoLabel.GetType());
        var formattedString = new FormattedString();
        var codeSentSpan = new Span();
        codeSentSpan.Text = "Enter 4 Digit code sent to ";
        formattedString.Spans.Add(codeSentSpan);
        var emailSpan = new Span();
        // The fixed span ends with a space, so the bound email follows "sent to " directly.
        emailSpan.SetBinding(Span.TextProperty, new Binding
        {
            Mode = BindingMode.OneWay,
            StringFormat = "{0}",
            Path = "RecoveryVM.Email"
        });
        emailSpan.TextColor = (Color)FindTemplateResource("PrimaryGreenColor");
        formattedString.Spans.Add(emailSpan);
        otpInfoLabel.FormattedText = formattedString;
        otpValidationLayout.Children.Add(otpInfoLabel);
        content.Children.Add(otpValidationLayout);

        var codeInputLayout = new SfTextInputLayout();
        codeInputLayout.ContainerBackground = new SolidColorBrush((Color)FindTemplateResource("InputLayoutBGColor"));
        codeInputLayout.ContainerType = ContainerType.Filled;
        codeInputLayout.FocusedStrokeThickness = 0d;
        // Two-way, so HasError can also be written back to RecoveryVM.IsCodeError; ErrorText is
        // never set here, so the error state shows only through the error styling.
        codeInputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding
        {
            Mode = BindingMode.TwoWay,
            Path = "RecoveryVM.IsCodeError"
        });
        codeInputLayout.OutlineCornerRadius = 8d;
        codeInputLayout.Stroke = Colors.Transparent;
        codeInputLayout.UnfocusedStrokeThickness = 0d;
        var labelStyle = new LabelStyle();
        labelStyle.TextColor = Colors.White;
        codeInputLayout.HintLabelStyle = labelStyle;
        var errorLabelStyle = new LabelStyle();
        errorLabelStyle.TextColor = (Color)FindTemplateResource("TextDangerColor");
        codeInputLayout.ErrorLabelStyle = errorLabelStyle;

        var numericValidationBehavior = new NumericValidationBehavior();
        numericValidationBehavior.Flags = ValidationFlags.ValidateOnValueChanged;
        numericValidationBehavior.InvalidStyle = (Style)FindTemplateResource("InvalidInputEntryStyle");
        // The value must parse as a number between 0 and 99999; together with MaxLength 5 this
        // limits input to at most five digits.
        numericValidationBehavior.MaximumValue = 99999d;
        numericValidationBehavior.MinimumValue = 0d;
        numericValidationBehavior.ValidStyle = (Style)FindTemplateResource("ValidInputEntryStyle");
        numericValidationBehavior.SetBinding(ValidationBehavior.ValueProperty, new Binding
        {
            Mode = BindingMode.TwoWay,
            Path = "RecoveryVM.Code"
        });
        codeInputLayout.Behaviors.Add(numericValidationBehavior);

        var codeEntry = new Entry();
        codeEntry.SetValue(Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Entry.CursorColorProperty, FindTemplateResource("SecondaryGreenColor"));
        // Wide character spacing spreads the digits of the code apart inside the field.
        codeEntry.CharacterSpacing = 8d;
        codeEntry.FontSize = Device.GetNamedSize(NamedSize.Subtitle, codeEntry.GetType());
        codeEntry.IsSpellCheckEnabled = false;
        codeEntry.Keyboard = Keyboard.Numeric;
        codeEntry.MaxLength = 5;
        codeEntry.SetBinding(Entry.TextProperty, new Binding
        {
            Mode = BindingMode.TwoWay,
            Path = "RecoveryVM.Code"
        });
        // Runs on every keystroke in addition to the numeric behavior, which handles only styling.
        codeEntry.TextChanged += ValidateCode;
        codeEntry.TextColor = Colors.White;
        codeInputLayout.Content = codeEntry;
        content.Children.Add(codeInputLayout);

        var otpLoader = new HorizontalStackLayout();
        otpLoader.Spacing = 8d;
        otpLoader.VerticalOptions = LayoutOptions.Center;

        var activityIndicator = new ActivityIndicator();
        activityIndicator.HeightRequest = 16d;
        activityIndicator.IsRunning = true;
        // The indicator is already running but starts hidden, so making it visible is enough to
        // show a spinning loader beside the resend text.
        activityIndicator.IsVisible = false;
        activityIndicator.WidthRequest = 16d;
        activityIndicator.Color = Color.FromArgb("#D9BB56");
        otpLoader.Children.Add(activityIndicator);

        var resendCodeLabel = new Label();
        resendCodeLabel.Text = "Resend Code";
        resendCodeLabel.TextColor = Color.FromArgb("#C1C1C1");
        resendCodeLabel.VerticalOptions = LayoutOptions.Center;
        resendCodeLabel.VerticalTextAlignment = TextAlignment.Center;
        otpLoader.Children.Add(resendCodeLabel);
        content.Children.Add(otpLoader);

        var verifyResetCodeBtn = new ContinueButton();
        verifyResetCodeBtn.ButtonBackgroundColor = (Color)FindTemplateResource("PrimaryGreenColor");
        // Verification is started only by this button; typing a full code does not submit it.
        verifyResetCodeBtn.Clicked += VerifyResetCode;
        verifyResetCodeBtn.Icon = ActionButtonIcon.Forward;
        content.Children.Add(verifyResetCodeBtn);

        layoutGrid.Children.Add(content);
        sheetGrid.Children.Add(layoutGrid);
        return sheetGrid;
    }

    private object FindTemplateResource(string key)
    {
        // Page resources take precedence over application resources with the same key.
        if (Resources.TryGetValue(key, out var value))
            return value;
        // Comparing with true handles a null Application.Current, in which case the method returns
        // null just as for a missing key.
        return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
    }
}

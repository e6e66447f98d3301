using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using MyDay.Controls;
using Syncfusion.Maui.Core;

namespace MyDay;

public partial class WelcomePage : ContentPage
{
    private Grid LoadVerificationCodeTemplate()
    {
        var contentForView = new Grid();
        contentForView.Padding = new Thickness(24d);
        contentForView.BackgroundColor = (Color)FindTemplateResource("PrimaryBG");
        contentForView.Style = (Style)FindTemplateResource("BottomSheetDialogGridStyle");

        var layoutGrid = new Grid();
        layoutGrid.RowDefinitions = new RowDefinitionCollection(
            new RowDefinition(GridLength.Auto),
            new RowDefinition(new GridLength(16d)),
            new RowDefinition(GridLength.Star));

        var __backButton = new ImageButton();
        __backButton.Clicked += GoBackToForgotPass;
        __backButton.HeightRequest = 20d;
        __backButton.HorizontalOptions = LayoutOptions.Start;
        __backButton.Source = ImageSource.FromFile("back_red.png");
        __backButton.VerticalOptions = LayoutOptions.Start;
        layoutGrid.Children.Add(__backButton);

        var content = new VerticalStackLayout();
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
        var span = new Span();
        span.Text = "Enter 4 Digit code sent to ";
        formattedString.Spans.Add(span);
        var span1 = new Span();
        span1.SetBinding(Span.TextProperty, new Binding
        {
            Mode = BindingMode.OneWay,
            StringFormat = "{0}",
            Path = "RecoveryVM.Email"
        });
        span1.TextColor = (Color)FindTemplateResource("PrimaryGreenColor");
        formattedString.Spans.Add(span1);
        otpInfoLabel.FormattedText = formattedString;
        otpValidationLayout.Children.Add(otpInfoLabel);
        content.Children.Add(otpValidationLayout);

        var otpValidation = new SfTextInputLayout();
        otpValidation.ContainerBackground = new SolidColorBrush((Color)FindTemplateResource("InputLayoutBGColor"));
        otpValidation.ContainerType = ContainerType.Filled;
        otpValidation.FocusedStrokeThickness = 0d;
        otpValidation.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding
        {
            Mode = BindingMode.TwoWay,
            Path = "RecoveryVM.IsCodeError"
        });
        otpValidation.OutlineCornerRadius = 8d;
        otpValidation.Stroke = Colors.Transparent;
        otpValidation.UnfocusedStrokeThickness = 0d;
        var labelStyle = new LabelStyle();
        labelStyle.TextColor = Colors.White;
        otpValidation.HintLabelStyle = labelStyle;
        var errorLabelStyle = new LabelStyle();
        errorLabelStyle.TextColor = (Color)FindTemplateResource("TextDangerColor");
        otpValidation.ErrorLabelStyle = errorLabelStyle;

        var numericValidationBehavior = new NumericValidationBehavior();
        numericValidationBehavior.Flags = ValidationFlags.ValidateOnValueChanged;
        numericValidationBehavior.InvalidStyle = (Style)FindTemplateResource("InvalidInputEntryStyle");
        numericValidationBehavior.MaximumValue = 99999d;
        numericValidationBehavior.MinimumValue = 0d;
        numericValidationBehavior.ValidStyle = (Style)FindTemplateResource("ValidInputEntryStyle");
        numericValidationBehavior.SetBinding(ValidationBehavior.ValueProperty, new Binding
        {
            Mode = BindingMode.TwoWay,
            Path = "RecoveryVM.Code"
        });
        otpValidation.Behaviors.Add(numericValidationBehavior);

        var content1 = new Entry();
        content1.SetValue(Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Entry.CursorColorProperty, FindTemplateResource("SecondaryGreenColor"));
        content1.CharacterSpacing = 8d;
        content1.FontSize = Device.GetNamedSize(NamedSize.Subtitle, content1.GetType());
        content1.IsSpellCheckEnabled = false;
        content1.Keyboard = Keyboard.Numeric;
        content1.MaxLength = 5;
        content1.SetBinding(Entry.TextProperty, new Binding
        {
            Mode = BindingMode.TwoWay,
            Path = "RecoveryVM.Code"
        });
        content1.TextChanged += ValidateCode;
        content1.TextColor = Colors.White;
        otpValidation.Content = content1;
        content.Children.Add(otpValidation);

        var otpLoader = new HorizontalStackLayout();
        otpLoader.Spacing = 8d;
        otpLoader.VerticalOptions = LayoutOptions.Center;

        var activityIndicator = new ActivityIndicator();
        activityIndicator.HeightRequest = 16d;
        activityIndicator.IsRunning = true;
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
        verifyResetCodeBtn.Clicked += VerifyResetCode;
        verifyResetCodeBtn.Icon = ActionButtonIcon.Forward;
        content.Children.Add(verifyResetCodeBtn);

        layoutGrid.Children.Add(content);
        contentForView.Children.Add(layoutGrid);
        return contentForView;
    }

    private object FindTemplateResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
    }
}

/*
 * Builds the "Forgot Password?" bottom sheet as a DataTemplate. It holds an email field bound
 * two-way to RecoveryVM.Email and validated as the user types, a send button wired to
 * SendPasswordCode and a back button to GoBackToLogin. Resources are fetched through the typed
 * FindResource helper, which prefers page resources.
 */
using System;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using MyDay.Controls;

namespace MyDay;

public partial class WelcomePage : ContentPage
{
    private DataTemplate CreatePasswordRecoveryTemplate()
    {
        // The factory runs each time the template creates content, so every use gets a fresh grid
        // and resolves its resources at that moment.
        return new DataTemplate(() =>
        {
            var sheetGrid = new Grid
            {
                Padding = new Thickness(24),
                BackgroundColor = FindResource<Color>("PrimaryBG"),
                Style = FindResource<Style>("BottomSheetDialogGridStyle")
            };

            // Row 0 holds the back button, row 1 is a 16-unit gap and row 2 takes the rest for the
            // form.
            var contentGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(16)),
                    new RowDefinition(GridLength.Star)
                }
            };

            var backButton = new ImageButton
            {
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.Start,
                Source = ImageSource.FromFile("back_red.png"),
                VerticalOptions = LayoutOptions.Start
            };
            backButton.Clicked += GoBackToLogin;
            contentGrid.Children.Add(backButton);

            var formStack = new VerticalStackLayout
            {
                Margin = new Thickness(0, 16, 0, 0),
                Spacing = 24
            };
            // The form sits in row 2 below the gap; the back button stays in the default row 0.
            Grid.SetRow(formStack, 2);

            var titleLabel = new Label
            {
                FontFamily = FindResource<string>("HVMedium"),
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                Text = "Forgot Password?",
                TextColor = Color.FromArgb("#C1C1C1")
            };
            formStack.Children.Add(titleLabel);

            var instructionLabel = new Label
            {
                FontFamily = FindResource<string>("HVMedium"),
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                Text = "Enter registered email"
            };
            formStack.Children.Add(instructionLabel);

            var emailLayout = new Syncfusion.Maui.Core.SfTextInputLayout
            {
                ContainerBackground = FindResource<Color>("InputLayoutBGColor"),
                ContainerType = Syncfusion.Maui.Core.ContainerType.Filled,
                EnableHintAnimation = true,
                ErrorText = "Enter a valid email address",
                FocusedStrokeThickness = 0
            };
            // One-way, so the error text follows RecoveryVM.IsEmailError, which is set outside
            // this template.
            emailLayout.SetBinding(Syncfusion.Maui.Core.SfTextInputLayout.HasErrorProperty, new Binding("RecoveryVM.IsEmailError", BindingMode.OneWay));
            emailLayout.Hint = "Email";
            emailLayout.IsHintAlwaysFloated = false;
            emailLayout.OutlineCornerRadius = 8;
            emailLayout.ShowHint = true;
            emailLayout.Stroke = Colors.Transparent;
            emailLayout.UnfocusedStrokeThickness = 0;
            emailLayout.HintLabelStyle = new Syncfusion.Maui.Core.LabelStyle { TextColor = Colors.White };
            emailLayout.ErrorLabelStyle = new Syncfusion.Maui.Core.LabelStyle { TextColor = FindResource<Color>("TextDangerColor") };

            var emailValidation = new EmailValidationBehavior
            {
                Flags = ValidationFlags.ValidateOnValueChanged,
                InvalidStyle = FindResource<Style>("InvalidInputEntryStyle"),
                ValidStyle = FindResource<Style>("ValidInputEntryStyle")
            };
            // Two-way on the same path as the entry, so the behavior restyles the field whenever
            // the email value changes.
            emailValidation.SetBinding(ValidationBehavior.ValueProperty, new Binding("RecoveryVM.Email", BindingMode.TwoWay));
            emailLayout.Behaviors.Add(emailValidation);

            var emailEntry = new Entry();
            emailEntry.SetValue(Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Entry.CursorColorProperty, FindResource<Color>("SecondaryGreenColor"));
            emailEntry.IsSpellCheckEnabled = false;
            emailEntry.Keyboard = Keyboard.Email;
            emailEntry.SetBinding(Entry.TextProperty, new Binding("RecoveryVM.Email", BindingMode.TwoWay));
            // Runs on every keystroke to refresh the error flag the layout shows.
            emailEntry.TextChanged += ValidateRecoverEmail;
            emailEntry.TextColor = Colors.White;
            emailLayout.Content = emailEntry;
            formStack.Children.Add(emailLayout);

            var sendCodeButton = new ContinueButton
            {
                ButtonBackgroundColor = FindResource<Color>("PrimaryGreenColor")
            };
            sendCodeButton.Clicked += SendPasswordCode;
            sendCodeButton.Icon = ActionButtonIcon.Forward;
            // The button shows its working state while the IsBusy property of the sheet's binding
            // context is true.
            sendCodeButton.SetBinding(ContinueButton.IsWorkingProperty, new Binding("IsBusy", BindingMode.OneWay));
            formStack.Children.Add(sendCodeButton);

            contentGrid.Children.Add(formStack);
            sheetGrid.Children.Add(contentGrid);
            return sheetGrid;
        });
    }

    private T FindResource<T>(string key)
    {
        // A page entry under the key counts only if it is a T; otherwise the application
        // dictionary is tried next.
        if (Resources.TryGetValue(key, out var pageValue) && pageValue is T pageResource)
        {
            return pageResource;
        }

        if (Application.Current?.Resources != null
            && Application.Current.Resources.TryGetValue(key, out var appValue)
            && appValue is T appResource)
        {
            return appResource;
        }

        // With no match of the right type in either dictionary the result is default(T), which is
        // null for reference types such as Color, Style and string.
        return default;
    }
}

/*
 * Builds the two-step signup bottom sheet in code and validates its fields. One step asks for the
 * email and the other asks for the name and password. Both grids share row 1 of the sheet, and
 * SignupVM.IsSignupFirstTabVisible decides which one shows, directly or through
 * InvertBoolConverter. The buttons move between steps, close the sheet or start
 * SignupVM.HandleSignup. Entries bind two-way to SignupVM.Email, Name and Password, and the
 * Validate* handlers turn those values into the Is*Error flags that the input layouts bind to for
 * their error text.
 */
using Api.DTO;
using Microsoft.Extensions.Options;
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System;
using System.Numerics;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using CommunityToolkit.Maui.Animations;
using CommunityToolkit.Maui.Behaviors;
using MyDay.Controls;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.Graphics;
using Plugin.Maui.Audio;
using MyDay.Views;
using Syncfusion.Maui.Core;
using MyDay.Extensions;
using iOSEntry = Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Entry;

namespace MyDay.Views;

public partial class TodosPage : ContentPage
{
    /// <summary>
    /// Returns a new Grid on each call, with the email step shown first while
    /// IsSignupFirstTabVisible is true; every resource is looked up through FindSignupResource when
    /// the method runs.
    /// </summary>
    private Grid CreateSignupTemplate()
    {
        // Computed once and reused for every heading so all titles on both steps share one size.
        double titleFontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label));
        Color headerTextColor = Color.FromRgb(193, 193, 193);

        var sheetGrid = new Grid
        {
            Padding = new Thickness(24),
            BackgroundColor = (Color)FindSignupResource("PrimaryBG"),
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            },
            Style = (Style)FindSignupResource("BottomSheetDialogGridStyle")
        };

        // First step: email address
        var emailStepGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(16)),
                new RowDefinition(GridLength.Star)
            }
        };
        Grid.SetRow(emailStepGrid, 1);
        // Binds one-way, so the grid only follows the flag; the Continue and Back handlers are
        // what change it.
        emailStepGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("SignupVM.IsSignupFirstTabVisible", BindingMode.OneWay));
        emailStepGrid.Behaviors.Add(new AnimationBehavior { AnimationType = new FadeAnimation { Opacity = 0.6 } });

        var closeButton = new ImageButton
        {
            HeightRequest = 20,
            HorizontalOptions = LayoutOptions.Start,
            Source = ImageSource.FromFile("close_red.png"),
            VerticalOptions = LayoutOptions.Start
        };
        closeButton.Clicked += CloseBottomSheetBtn_Clicked;
        emailStepGrid.Children.Add(closeButton);

        var emailStack = new VerticalStackLayout
        {
            Margin = new Thickness(0, 16, 0, 0),
            Spacing = 24
        };
        Grid.SetRow(emailStack, 2);

        emailStack.Children.Add(new Label
        {
            FontFamily = (string)FindSignupResource("HVMedium"),
            FontSize = titleFontSize,
            Text = "Signup",
            TextColor = headerTextColor
        });
        emailStack.Children.Add(new Label
        {
            FontFamily = (string)FindSignupResource("HVMedium"),
            FontSize = titleFontSize,
            Text = "What's your email address?"
        });

        var emailInputLayout = CreateSignupInputLayout("Email", "Enter a valid email address", "SignupVM.IsEmailError");
        emailInputLayout.Margin = new Thickness(0, 0, 0, 78);
        // The behavior only restyles the entry as the value changes; the error text comes from the
        // IsEmailError flag set by ValidateSignupEmail.
        AddSignupValidation(emailInputLayout, new EmailValidationBehavior(), "SignupVM.Email");
        var emailEntry = CreateSignupEntry("SignupVM.Email", ValidateSignupEmail);
        emailEntry.Keyboard = Keyboard.Email;
        emailInputLayout.Content = emailEntry;
        emailStack.Children.Add(emailInputLayout);

        var continueButton = new ContinueButton
        {
            Margin = new Thickness(0),
            ButtonBackgroundColor = (Color)FindSignupResource("PrimaryGreenColor"),
            Icon = ActionButtonIcon.Forward
        };
        continueButton.Clicked += ContinueBtn_Clicked;
        emailStack.Children.Add(continueButton);

        emailStepGrid.Children.Add(emailStack);
        sheetGrid.Children.Add(emailStepGrid);

        // Second step: name and password
        var detailsStepGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(16)),
                new RowDefinition(GridLength.Star)
            }
        };
        Grid.SetRow(detailsStepGrid, 1);
        // Bound to the same flag through InvertBoolConverter, so exactly one of the two step grids
        // is visible at a time.
        detailsStepGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding(
            "SignupVM.IsSignupFirstTabVisible",
            BindingMode.OneWay,
            (IValueConverter)FindSignupResource("InvertBoolConverter")));
        detailsStepGrid.Behaviors.Add(new AnimationBehavior { AnimationType = new FadeAnimation { Opacity = 0.6 } });

        var backButton = new ImageButton
        {
            HeightRequest = 20,
            HorizontalOptions = LayoutOptions.Start,
            Source = ImageSource.FromFile("back_red.png"),
            VerticalOptions = LayoutOptions.Start
        };
        backButton.Clicked += BackBottomSheetBtn_Clicked;
        detailsStepGrid.Children.Add(backButton);

        var detailsStack = new VerticalStackLayout
        {
            Margin = new Thickness(0, 16, 0, 0),
            Spacing = 24
        };
        Grid.SetRow(detailsStack, 2);

        detailsStack.Children.Add(new Label
        {
            FontFamily = (string)FindSignupResource("HVMedium"),
            FontSize = titleFontSize,
            Text = "Signup",
            TextColor = headerTextColor
        });

        var emailSpan = new Span
        {
            FontFamily = (string)FindSignupResource("HVMedium"),
            TextColor = (Color)FindSignupResource("PrimaryGreenColor")
        };
        emailSpan.SetBinding(Span.TextProperty, new Binding("SignupVM.Email", BindingMode.OneWay, stringFormat: " {0}"));

        var usingText = new FormattedString();
        usingText.Spans.Add(new Span { FontFamily = (string)FindSignupResource("HVRegular"), Text = "Using" });
        usingText.Spans.Add(emailSpan);
        usingText.Spans.Add(new Span { FontFamily = (string)FindSignupResource("HVRegular"), Text = " to login" });

        detailsStack.Children.Add(new Label
        {
            FontSize = titleFontSize,
            FormattedText = usingText
        });

        var inputsStack = new VerticalStackLayout();

        var nameInputLayout = CreateSignupInputLayout("Name", "Name is required", "SignupVM.IsNameError");
        // A minimum length of 1 lets any non-empty name pass, which matches ValidateSignupName.
        AddSignupValidation(nameInputLayout, new TextValidationBehavior { MinimumLength = 1 }, "SignupVM.Name");
        nameInputLayout.Content = CreateSignupEntry("SignupVM.Name", ValidateSignupName);
        inputsStack.Children.Add(nameInputLayout);

        var passwordInputLayout = CreateSignupInputLayout("Password", "Password length should be 6 or more characters", "SignupVM.IsPasswordError");
        passwordInputLayout.EnablePasswordVisibilityToggle = true;
        // A minimum length of 6 matches ValidateSignupPassword: for example "12345" is marked
        // invalid and "123456" is accepted.
        AddSignupValidation(passwordInputLayout, new TextValidationBehavior { MinimumLength = 6 }, "SignupVM.Password");
        var passwordEntry = CreateSignupEntry("SignupVM.Password", ValidateSignupPassword);
        passwordEntry.IsPassword = true;
        passwordInputLayout.Content = passwordEntry;
        inputsStack.Children.Add(passwordInputLayout);

        detailsStack.Children.Add(inputsStack);

        var signupButton = new ContinueButton
        {
            Margin = new Thickness(0, 4, 0, 0),
            ButtonBackgroundColor = (Color)FindSignupResource("PrimaryGreenColor"),
            Icon = ActionButtonIcon.Forward
        };
        signupButton.Clicked += SignupBtn_Clicked;
        detailsStack.Children.Add(signupButton);

        detailsStepGrid.Children.Add(detailsStack);
        sheetGrid.Children.Add(detailsStepGrid);

        return sheetGrid;
    }

    /// <summary>
    /// The error flag at errorPath drives HasError, which shows errorText under the field; the
    /// caller sets the Content entry afterwards.
    /// </summary>
    private SfTextInputLayout CreateSignupInputLayout(string hint, string errorText, string errorPath)
    {
        var inputLayout = new SfTextInputLayout
        {
            ContainerBackground = new SolidColorBrush((Color)FindSignupResource("InputLayoutBGColor")),
            ContainerType = ContainerType.Filled,
            EnableHintAnimation = true,
            ErrorText = errorText,
            FocusedStrokeThickness = 0,
            Hint = hint,
            IsHintAlwaysFloated = false,
            OutlineCornerRadius = 8,
            ShowHint = true,
            Stroke = Colors.Transparent,
            UnfocusedStrokeThickness = 0,
            HintLabelStyle = new LabelStyle { TextColor = Colors.White },
            ErrorLabelStyle = new LabelStyle { TextColor = (Color)FindSignupResource("TextDangerColor") }
        };
        inputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding(errorPath, BindingMode.OneWay));
        return inputLayout;
    }

    /// <summary>
    /// Binds the behavior's Value two-way to the same view-model path as the entry, so it
    /// revalidates and restyles on every change of that value.
    /// </summary>
    private void AddSignupValidation(SfTextInputLayout inputLayout, ValidationBehavior behavior, string valuePath)
    {
        behavior.Flags = ValidationFlags.ValidateOnValueChanged;
        behavior.InvalidStyle = (Style)FindSignupResource("InvalidInputEntryStyle");
        behavior.ValidStyle = (Style)FindSignupResource("ValidInputEntryStyle");
        behavior.SetBinding(ValidationBehavior.ValueProperty, new Binding(valuePath, BindingMode.TwoWay));
        inputLayout.Behaviors.Add(behavior);
    }

    private Entry CreateSignupEntry(string textPath, EventHandler<TextChangedEventArgs> textChanged)
    {
        var entry = new Entry
        {
            IsSpellCheckEnabled = false,
            TextColor = Colors.White
        };
        // The cursor colour is an iOS platform-specific setting on the entry.
        entry.SetValue(iOSEntry.CursorColorProperty, FindSignupResource("SecondaryGreenColor"));
        entry.SetBinding(Entry.TextProperty, new Binding(textPath, BindingMode.TwoWay));
        // The same validator is wired to typing here and is also called by the buttons with a null
        // argument; the validators ignore both arguments and read only the view-model values.
        entry.TextChanged += textChanged;
        return entry;
    }

    private void CloseBottomSheetBtn_Clicked(object sender, EventArgs e)
    {
        this.HideBottomSheet();
    }

    private void BackBottomSheetBtn_Clicked(object sender, EventArgs e)
    {
        // Returns to the email step without clearing the entered name or password.
        ViewModel.SignupVM.IsSignupFirstTabVisible = true;
    }

    private void ContinueBtn_Clicked(object sender, EventArgs e)
    {
        // Validates once more at click time, so an email never edited still gets checked before
        // the step changes.
        ValidateSignupEmail(sender, null);

        if (ViewModel.SignupVM.IsEmailError == false)
            ViewModel.SignupVM.IsSignupFirstTabVisible = false;
    }

    private void SignupBtn_Clicked(object sender, EventArgs e)
    {
        // All three fields are checked before the combined test, so every invalid field shows its
        // error at once rather than only the first.
        ValidateSignupName(sender, null);
        ValidateSignupEmail(sender, null);
        ValidateSignupPassword(sender, null);

        // Finally hides the sheet whether HandleSignup completes or fails, and the Subscribe call
        // is what makes the sequence run, since Finally only takes effect once subscribed.
        if (!(ViewModel.SignupVM.IsNameError || ViewModel.SignupVM.IsEmailError || ViewModel.SignupVM.IsPasswordError))
            ViewModel.SignupVM.HandleSignup().Finally(this.HideBottomSheet).Subscribe();
    }

    private void ValidateSignupName(object sender, TextChangedEventArgs e)
    {
        // Only an empty name is an error; a name of spaces passes here.
        ViewModel.SignupVM.IsNameError = string.IsNullOrEmpty(ViewModel.SignupVM.Name);
    }

    private void ValidateSignupEmail(object sender, TextChangedEventArgs e)
    {
        ViewModel.SignupVM.IsEmailError = string.IsNullOrWhiteSpace(ViewModel.SignupVM.Email) || !ViewModel.SignupVM.Email.Contains('@') ||
            !ViewModel.SignupVM.Email.Contains('.');
    }

    private void ValidateSignupPassword(object sender, TextChangedEventArgs e)
    {
        // Blank passwords of any length fail, as does any password shorter than 6 characters.
        ViewModel.SignupVM.IsPasswordError = string.IsNullOrWhiteSpace(ViewModel.SignupVM.Password) || ViewModel.SignupVM.Password.Length < 6;
    }

    private object FindSignupResource(string key)
    {
        // Page resources take precedence over application resources with the same key.
        if (Resources.TryGetValue(key, out var value))
            return value;

        // When neither dictionary has the key, value is null, so the casts at the call sites yield
        // null.
        Microsoft.Maui.Controls.Application.Current?.Resources.TryGetValue(key, out value);
        return value;
    }
}

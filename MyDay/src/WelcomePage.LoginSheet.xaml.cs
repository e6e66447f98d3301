/*
 * Builds the sign-in bottom sheet as a fresh tree of views each time the login template is loaded.
 * The loader holds two things: the owning page, whose handlers it attaches to the close,
 * forgot-password, text-changed and login events, and a list of elements whose resources are
 * searched before the application's. The email and password entries bind two-way to LoginVM.Email
 * and LoginVM.Password against the sheet's binding context. Toolkit behaviors validate those same
 * values. Each input layout's error flag binds to LoginVM.IsEmailError or LoginVM.IsPasswordError.
 */
namespace MyDay;

    using global::Microsoft.Maui;
    using global::Microsoft.Maui.Controls;
    using global::Microsoft.Maui.Graphics;
    using global::MyDay.Controls;
    using iOSSpecific = global::Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;

    public partial class WelcomePage : global::Microsoft.Maui.Controls.ContentPage
    {
    private sealed partial class LoginSheetLoader
    {
        /// <summary>
        /// Must be set before LoadDataTemplate runs. Subscribing a handler through a null root
        /// throws on the first subscription.
        /// </summary>
        internal WelcomePage root;
        /// <summary>
        /// Elements that FindResource searches in order. InitializeComponent passes only the page.
        /// It must not be null, because FindResource enumerates it.
        /// </summary>
        internal object[] parentValues;

        /// <summary>
        /// The DataTemplate calls this for every sheet it creates, so each sheet gets its own
        /// controls and its own handler subscriptions on root. Every resource is read while the
        /// tree is built, so a key absent everywhere throws here rather than later.
        /// </summary>
        internal object LoadDataTemplate()
        {
            // BackgroundColor is set as a local value, so it outranks any BackgroundColor setter
            // in BottomSheetDialogGridStyle. Only row 1 receives content in this method.
            var sheetGrid = new Grid
            {
                Padding = new Thickness(24d),
                BackgroundColor = (Color)FindResource("PrimaryBG"),
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                },
                Style = (Style)FindResource("BottomSheetDialogGridStyle"),
            };

            // Row 0 holds the close button, row 1 is a fixed 16-unit gap, and row 2 (star) takes
            // the form.
            var contentGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(16d) },
                    new RowDefinition { Height = GridLength.Star },
                },
            };
            // Puts the inner grid in the outer grid's star row so it takes the remaining height.
            Grid.SetRow(contentGrid, 1);

            var closeButton = new ImageButton
            {
                HeightRequest = 20d,
                HorizontalOptions = LayoutOptions.Start,
                Source = ImageSource.FromFile("back_red.png"),
                VerticalOptions = LayoutOptions.Start,
            };
            // Closing is handled by the page; the signup sheet's close button uses the same
            // handler.
            closeButton.Clicked += root.CloseBottomSheetBtn_Clicked;
            contentGrid.Children.Add(closeButton);

            var formLayout = new VerticalStackLayout
            {
                Margin = new Thickness(0d, 16d, 0d, 0d),
                Spacing = 24d,
            };
            // Row 2 places the form below the 16-unit gap. The close button stays in the default
            // row 0.
            Grid.SetRow(formLayout, 2);

            // 0.75686276 is 193/255, the same grey that the new-password sheet writes as #C1C1C1.
            var titleLabel = new Label
            {
                FontFamily = (string)FindResource("HVMedium"),
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                Text = "Sign In",
                TextColor = new Color(0.75686276f, 0.75686276f, 0.75686276f, 1f),
            };
            formLayout.Children.Add(titleLabel);

            // Spacing of 4 keeps the email and password fields close together, while the 24
            // spacing of formLayout separates the larger blocks.
            var inputsLayout = new VerticalStackLayout { Spacing = 4d };

            var emailEntry = new Entry
            {
                BackgroundColor = (Color)FindResource("InputLayoutBGColor"),
                IsSpellCheckEnabled = false,
                Keyboard = Keyboard.Email,
                TextColor = Colors.White,
            };
            // CursorColorProperty is an iOS platform-specific property and has no effect on other
            // platforms.
            emailEntry.SetValue(iOSSpecific.Entry.CursorColorProperty, FindResource("SecondaryGreenColor"));
            // Two-way, so typing updates LoginVM.Email and changes made in the view model refill
            // the entry.
            emailEntry.SetBinding(Entry.TextProperty, new Binding("LoginVM.Email", BindingMode.TwoWay));
            // The page handler runs on every text change, independently of the validation behavior
            // below.
            emailEntry.TextChanged += root.ValidateLoginEmail;

            var emailValidation = new global::CommunityToolkit.Maui.Behaviors.EmailValidationBehavior
            {
                // ValidateOnValueChanged re-checks whenever the bound Value changes. It applies
                // ValidStyle or InvalidStyle to the element the behavior is attached to, which is
                // the input layout, not the entry.
                Flags = global::CommunityToolkit.Maui.Behaviors.ValidationFlags.ValidateOnValueChanged,
                InvalidStyle = (Style)FindResource("InvalidInputEntryStyle"),
                ValidStyle = (Style)FindResource("ValidInputEntryStyle"),
            };
            // The behavior validates the view-model property rather than reading the entry, so it
            // sees the text only after the entry's binding has pushed it to LoginVM.Email.
            emailValidation.SetBinding(global::CommunityToolkit.Maui.Behaviors.ValidationBehavior.ValueProperty, new Binding("LoginVM.Email", BindingMode.OneWay));

            var emailLayout = new global::Syncfusion.Maui.Core.SfTextInputLayout
            {
                // The filled container colour comes from the same InputLayoutBGColor key used for
                // the entry's own background.
                ContainerBackground = new SolidColorBrush((Color)FindResource("InputLayoutBGColor")),
                ContainerType = global::Syncfusion.Maui.Core.ContainerType.Filled,
                EnableHintAnimation = true,
                ErrorText = "Enter a valid email address",
                FocusedStrokeThickness = 0d,
                Hint = "Email",
                IsHintAlwaysFloated = false,
                OutlineCornerRadius = 8d,
                ShowHint = true,
                Stroke = Colors.Transparent,
                UnfocusedStrokeThickness = 0d,
                HintLabelStyle = new global::Syncfusion.Maui.Core.LabelStyle { TextColor = Colors.White },
                ErrorLabelStyle = new global::Syncfusion.Maui.Core.LabelStyle { TextColor = (Color)FindResource("TextDangerColor") },
            };
            // While HasError is true the layout shows ErrorText in ErrorLabelStyle. Two-way, so a
            // change made on the layout is written back to LoginVM.IsEmailError.
            emailLayout.SetBinding(global::Syncfusion.Maui.Core.SfTextInputLayout.HasErrorProperty, new Binding("LoginVM.IsEmailError", BindingMode.TwoWay));
            emailLayout.Behaviors.Add(emailValidation);
            // The entry becomes the layout's content, which is what gives it the floating hint and
            // error line.
            emailLayout.Content = emailEntry;
            inputsLayout.Children.Add(emailLayout);

            // The password entry differs from the email entry by masking its text and using the
            // default keyboard.
            var passwordEntry = new Entry
            {
                IsPassword = true,
                IsSpellCheckEnabled = false,
                TextColor = Colors.White,
            };
            passwordEntry.SetValue(iOSSpecific.Entry.CursorColorProperty, FindResource("SecondaryGreenColor"));
            passwordEntry.SetBinding(Entry.TextProperty, new Binding("LoginVM.Password", BindingMode.TwoWay));
            // The page handler runs on every keystroke in the password field.
            passwordEntry.TextChanged += root.ValidateLoginPassword;

            // MinimumLength 6 matches ErrorText. For example, a 5-character password gets
            // InvalidStyle and a 6-character one gets ValidStyle.
            var passwordValidation = new global::CommunityToolkit.Maui.Behaviors.TextValidationBehavior
            {
                Flags = global::CommunityToolkit.Maui.Behaviors.ValidationFlags.ValidateOnValueChanged,
                InvalidStyle = (Style)FindResource("InvalidInputEntryStyle"),
                MinimumLength = 6,
                ValidStyle = (Style)FindResource("ValidInputEntryStyle"),
            };
            // One-way from LoginVM.Password, so the behavior only reads the value that the entry's
            // two-way binding has stored.
            passwordValidation.SetBinding(global::CommunityToolkit.Maui.Behaviors.ValidationBehavior.ValueProperty, new Binding("LoginVM.Password", BindingMode.OneWay));

            var passwordLayout = new global::Syncfusion.Maui.Core.SfTextInputLayout
            {
                ContainerBackground = new SolidColorBrush((Color)FindResource("InputLayoutBGColor")),
                ContainerType = global::Syncfusion.Maui.Core.ContainerType.Filled,
                EnableHintAnimation = true,
                EnablePasswordVisibilityToggle = true,
                ErrorText = "Password length should be 6 or more characters",
                FocusedStrokeThickness = 0d,
                Hint = "Password",
                IsHintAlwaysFloated = false,
                OutlineCornerRadius = 8d,
                ShowHint = true,
                Stroke = Colors.Transparent,
                UnfocusedStrokeThickness = 0d,
                HintLabelStyle = new global::Syncfusion.Maui.Core.LabelStyle { TextColor = Colors.White },
                ErrorLabelStyle = new global::Syncfusion.Maui.Core.LabelStyle { TextColor = (Color)FindResource("TextDangerColor") },
            };
            // Same pattern as the email field: LoginVM.IsPasswordError drives the error line shown
            // under the password.
            passwordLayout.SetBinding(global::Syncfusion.Maui.Core.SfTextInputLayout.HasErrorProperty, new Binding("LoginVM.IsPasswordError", BindingMode.TwoWay));
            passwordLayout.Behaviors.Add(passwordValidation);
            passwordLayout.Content = passwordEntry;
            inputsLayout.Children.Add(passwordLayout);

            formLayout.Children.Add(inputsLayout);

            var forgotPasswordTap = new TapGestureRecognizer();
            // Opening password recovery is left to the page handler; the label is only the tap
            // target.
            forgotPasswordTap.Tapped += root.ForgotPasswordBtn_Tapped;
            var forgotPasswordLabel = new Label
            {
                Margin = new Thickness(0d, 0d, 0d, 0d),
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Password Lost?",
                TextColor = Colors.White,
            };
            forgotPasswordLabel.GestureRecognizers.Add(forgotPasswordTap);
            formLayout.Children.Add(forgotPasswordLabel);

            // ContinueButton is the submit control. Its colour and forward icon are set here, and
            // the click is routed to the page below.
            var loginButton = new ContinueButton
            {
                ButtonBackgroundColor = (Color)FindResource("PrimaryGreenColor"),
                Icon = ActionButtonIcon.Forward,
            };
            // Signing in is performed by the page's LoginBtn_Clicked; the sheet only attaches the
            // handler.
            loginButton.Clicked += root.LoginBtn_Clicked;
            formLayout.Children.Add(loginButton);

            contentGrid.Children.Add(formLayout);
            sheetGrid.Children.Add(contentGrid);
            // The outer grid is what the DataTemplate receives as the sheet's content.
            return sheetGrid;
        }

        /// <summary>
        /// Returns the first match among parentValues, checked in order, and skips entries that are
        /// not VisualElements. Otherwise it falls back to the application dictionary's indexer.
        /// That indexer throws KeyNotFoundException for an absent key, and it needs
        /// Application.Current to be set.
        /// </summary>
        private object FindResource(string key)
        {
            foreach (var parent in parentValues)
            {
                // TryGetValue searches that element's dictionary, not its visual ancestors, so
                // every element whose resources matter must be listed.
                if (parent is VisualElement provider && provider.Resources.TryGetValue(key, out var value))
                    return value;
            }

            return Application.Current.Resources[key];
        }
    }
    }

/*
 * Builds the welcome page in code. It creates the five bottom-sheet templates and the named
 * controls, then registers them by name and as page resources. It also defines the indicator
 * style. It then lays out a header, an intro carousel with its indicators, the sign-in actions and
 * legal links, and a busy spinner spanning every row.
 */
using MyDay.Controls;
using MyDay.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
namespace MyDay;

	public partial class WelcomePage : ContentPage
	{
		private DataTemplate SignupBottomSheetTemplate;
		private DataTemplate LoginBottomSheetTemplate;
		private DataTemplate ForgotPasswordBottomSheetTemplate;
		private DataTemplate CodeVerificationBottomSheetTemplate;
		private DataTemplate NewPasswordBottomSheetTemplate;
		private Image ShortLogoImage;
		private CarouselView IntroPagesCarousel;
		private IndicatorView indicatorView;

		/// <summary>
		/// Call this only once, because registering a name or adding a resource key twice throws.
		/// IndicatorShapeStyle is added before CreateIndicatorTemplate is called, so each
		/// indicator's lookup of that key finds it.
		/// </summary>
		private void InitializeComponent()
		{
			SignupBottomSheetTemplate = new DataTemplate(new SignupSheetLoader { root = this }.LoadDataTemplate);
			LoginBottomSheetTemplate = new DataTemplate(new LoginSheetLoader { root = this, parentValues = new object[] { this } }.LoadDataTemplate);
			ForgotPasswordBottomSheetTemplate = CreatePasswordRecoveryTemplate();
			CodeVerificationBottomSheetTemplate = new DataTemplate(LoadVerificationCodeTemplate);
			NewPasswordBottomSheetTemplate = new DataTemplate(LoadNewPasswordTemplate);
			ShortLogoImage = new Image();
			IntroPagesCarousel = new CarouselView();
			indicatorView = new IndicatorView();

			INameScope scope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, scope);
			scope.RegisterName("SignupBottomSheetTemplate", SignupBottomSheetTemplate);
			scope.RegisterName("LoginBottomSheetTemplate", LoginBottomSheetTemplate);
			scope.RegisterName("ForgotPasswordBottomSheetTemplate", ForgotPasswordBottomSheetTemplate);
			scope.RegisterName("CodeVerificationBottomSheetTemplate", CodeVerificationBottomSheetTemplate);
			scope.RegisterName("NewPasswordBottomSheetTemplate", NewPasswordBottomSheetTemplate);
			scope.RegisterName("ShortLogoImage", ShortLogoImage);
			ShortLogoImage.StyleId ??= "ShortLogoImage";
			scope.RegisterName("IntroPagesCarousel", IntroPagesCarousel);
			IntroPagesCarousel.StyleId ??= "IntroPagesCarousel";
			scope.RegisterName("indicatorView", indicatorView);
			indicatorView.StyleId ??= "indicatorView";

			SetDynamicResource(BackgroundColorProperty, "PrimaryBG");

			Resources.Add("SignupBottomSheetTemplate", SignupBottomSheetTemplate);
			Resources.Add("LoginBottomSheetTemplate", LoginBottomSheetTemplate);
			Resources.Add("ForgotPasswordBottomSheetTemplate", ForgotPasswordBottomSheetTemplate);
			Resources.Add("CodeVerificationBottomSheetTemplate", CodeVerificationBottomSheetTemplate);
			Resources.Add("NewPasswordBottomSheetTemplate", NewPasswordBottomSheetTemplate);

			var indicatorShapeStyle = new Style(typeof(Border));
			indicatorShapeStyle.Setters.Add(new Setter { Property = Border.StrokeThicknessProperty, Value = 0d });
			indicatorShapeStyle.Setters.Add(new Setter { Property = Border.StrokeProperty, Value = Brush.Transparent });
			var commonStates = new VisualStateGroup { Name = "CommonStates" };
			var normalState = new VisualState { Name = "Normal" };
			normalState.Setters.Add(new Setter { Property = BackgroundColorProperty, Value = Color.FromArgb("#494949") });
			normalState.Setters.Add(new Setter { Property = WidthRequestProperty, Value = 8d });
			normalState.Setters.Add(new Setter { Property = HeightRequestProperty, Value = 8d });
			commonStates.States.Add(normalState);
			var selectedState = new VisualState { Name = "Selected" };
			selectedState.Setters.Add(new Setter { Property = BackgroundColorProperty, Value = GetStaticResource("PrimaryGreenColor") });
			selectedState.Setters.Add(new Setter { Property = WidthRequestProperty, Value = 24d });
			selectedState.Setters.Add(new Setter { Property = HeightRequestProperty, Value = 8d });
			commonStates.States.Add(selectedState);
			var stateGroups = new VisualStateGroupList { commonStates };
			indicatorShapeStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = stateGroups });
			Resources.Add("IndicatorShapeStyle", indicatorShapeStyle);

			var mainGrid = new Grid
			{
				IgnoreSafeArea = true,
				RowDefinitions =
				{
					new RowDefinition(new GridLength(150d)),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Star)
				}
			};

			var headerStack = new VerticalStackLayout
			{
				Spacing = 12d,
				VerticalOptions = LayoutOptions.Center
			};
			ShortLogoImage.HeightRequest = 32d;
			ShortLogoImage.HorizontalOptions = LayoutOptions.Center;
			ShortLogoImage.Source = ImageSource.FromFile("logo_short.png");
			headerStack.Children.Add(ShortLogoImage);
			headerStack.Children.Add(new Label
			{
				FontFamily = (string)GetStaticResource("HVBold"),
				FontSize = 24d,
				HorizontalTextAlignment = TextAlignment.Center,
				Text = "Welcome to My Day"
			});
			mainGrid.Children.Add(headerStack);

			var introGrid = new Grid
			{
				Margin = new Thickness(0d),
				RowDefinitions =
				{
					new RowDefinition(new GridLength(350d)),
					new RowDefinition(new GridLength(24d)),
					new RowDefinition(GridLength.Star)
				},
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			Grid.SetRow(introGrid, 1);

			IntroPagesCarousel.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
			IntroPagesCarousel.IndicatorView = indicatorView;
			IntroPagesCarousel.SetBinding(ItemsView.ItemsSourceProperty, new Binding("IntroPages", BindingMode.OneWay));
			IntroPagesCarousel.ItemTemplate = new DataTemplate(LoadIntroPageItem);
			introGrid.Children.Add(IntroPagesCarousel);

			Grid.SetRow(indicatorView, 2);
			indicatorView.Margin = new Thickness(0d, 8d, 0d, 16d);
			indicatorView.HorizontalOptions = LayoutOptions.Center;
			indicatorView.SelectedIndicatorColor = (Color)GetStaticResource("PrimaryGreenColor");
			indicatorView.VerticalOptions = LayoutOptions.Start;
			indicatorView.IndicatorTemplate = CreateIndicatorTemplate();
			introGrid.Children.Add(indicatorView);
			mainGrid.Children.Add(introGrid);

			var actionsStack = new VerticalStackLayout
			{
				Margin = new Thickness(0d, 24d),
				Spacing = 24d,
				VerticalOptions = LayoutOptions.EndAndExpand
			};
			Grid.SetRow(actionsStack, 2);

			var emailButtonStack = new VerticalStackLayout();
			var continueEmailButton = new Button
			{
				BackgroundColor = (Color)GetStaticResource("PrimaryGreenColor"),
				FontFamily = (string)GetStaticResource("HVMedium"),
				Style = (Style)GetStaticResource("ActionFullBtnStyle"),
				Text = "Continue with Email",
				TextColor = Colors.White
			};
			continueEmailButton.Clicked += ContinueEmailBtn_Clicked;
			emailButtonStack.Children.Add(continueEmailButton);
			actionsStack.Children.Add(emailButtonStack);

			var signInLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				Text = "Sign In"
			};
			var signInTap = new TapGestureRecognizer();
			signInTap.Tapped += LoginSheetBtn_Tapped;
			signInLabel.GestureRecognizers.Add(signInTap);
			actionsStack.Children.Add(signInLabel);

			var laterLabel = new Label { HorizontalTextAlignment = TextAlignment.Center, Text = "Later" };
			var laterTap = new TapGestureRecognizer();
			laterTap.Tapped += LaterBtn_Tapped;
			laterLabel.GestureRecognizers.Add(laterTap);
			actionsStack.Children.Add(laterLabel);

			var legalStack = new VerticalStackLayout { Spacing = 4d };
			var legalLabelStyle = new Style(typeof(Label));
			legalLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Caption, typeof(Label)) });
			legalLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromArgb("#9f9f9f") });
			legalLabelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
			legalLabelStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
			legalStack.Resources.Add(legalLabelStyle);
			legalStack.Children.Add(new Label { Text = "By continuing you agree to" });

			var legalLinksStack = new HorizontalStackLayout
			{
				HorizontalOptions = LayoutOptions.Center,
				Spacing = 3d
			};
			legalLinksStack.Children.Add(new Label { Text = "My Day's" });

			var termsLabel = new Label
			{
				FontSize = 13d,
				Text = "Terms of Use",
				TextDecorations = TextDecorations.Underline
			};
			var termsTap = new TapGestureRecognizer();
			termsTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenTermsCommand"));
			termsLabel.GestureRecognizers.Add(termsTap);
			legalLinksStack.Children.Add(termsLabel);

			legalLinksStack.Children.Add(new Label { Text = "and" });

			var privacyLabel = new Label
			{
				FontSize = 13d,
				Text = "Privacy Policy",
				TextDecorations = TextDecorations.Underline
			};
			var privacyTap = new TapGestureRecognizer();
			privacyTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenPrivacyCommand"));
			privacyLabel.GestureRecognizers.Add(privacyTap);
			legalLinksStack.Children.Add(privacyLabel);

			legalStack.Children.Add(legalLinksStack);
			actionsStack.Children.Add(legalStack);
			mainGrid.Children.Add(actionsStack);

			var busyIndicator = new ActivityIndicator
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRowSpan(busyIndicator, 3);
			busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy", BindingMode.OneWay));
			mainGrid.Children.Add(busyIndicator);

			Content = new ScrollView { Content = mainGrid };
		}

		/// <summary>
		/// Builds one carousel page. Its bindings read Image, Title and Description from each item
		/// of IntroPages.
		/// </summary>
		private object LoadIntroPageItem()
		{
			var introImage = new Image
			{
				HeightRequest = 220d,
				HorizontalOptions = LayoutOptions.Center
			};
			introImage.SetBinding(Image.SourceProperty, new Binding("Image", BindingMode.OneWay));

			var titleLabel = new Label
			{
				FontFamily = (string)GetStaticResource("HVBold"),
				FontSize = 20d,
				HorizontalTextAlignment = TextAlignment.Center
			};
			titleLabel.SetBinding(Label.TextProperty, new Binding("Title", BindingMode.OneWay));

			var descriptionLabel = new Label
			{
				Margin = new Thickness(32d, 0d),
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.FromArgb("#9f9f9f")
			};
			descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description", BindingMode.OneWay));

			return new VerticalStackLayout
			{
				Spacing = 12d,
				VerticalOptions = LayoutOptions.Center,
				Children = { introImage, titleLabel, descriptionLabel }
			};
		}

		/// <summary>
		/// Page resources win over application ones. A key missing from both returns null.
		/// </summary>
		private object GetStaticResource(string key)
		{
			if (Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
    }

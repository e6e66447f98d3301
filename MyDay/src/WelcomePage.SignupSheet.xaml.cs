/*
 * Builds the two-step signup bottom sheet. Both steps sit in row 1 of the outer grid.
 * IsSignupFirstTabVisible shows the email step directly, and the name-and-password step reads the
 * same flag through InvertBoolConverter. Entries bind two-way to SignupVM.Email, Name and
 * Password, and validation behaviors check the same properties. Error flags flow one-way from the
 * view model. Every button and text change is routed to handlers on the owning page, which decides
 * when the flag changes.
 */
using CommunityToolkit.Maui.Animations;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using MyDay.Controls;
using Syncfusion.Maui.Core;
using iOSEntry = Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Entry;

namespace MyDay;

public partial class WelcomePage : ContentPage
{
	private sealed partial class SignupSheetLoader
	{
		/// <summary>
		/// The owning page supplies resources and event handlers. It must be set before
		/// LoadDataTemplate runs, since every lookup and subscription dereferences it.
		/// </summary>
		internal WelcomePage root;

		/// <summary>
		/// Factory for SignupBottomSheetTemplate. Each call builds both steps, so the step shown
		/// depends only on the bound flag.
		/// </summary>
		internal object LoadDataTemplate()
		{
			// First step: email address
			var closeButton = new ImageButton
			{
				HeightRequest = 20.0,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Source = ImageSource.FromFile("close_red.png"),
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			// Closes the whole sheet; the second step has a back button instead.
			closeButton.Clicked += root.CloseBottomSheetBtn_Clicked;

			var emailEntry = new Entry
			{
				IsSpellCheckEnabled = false,
				Keyboard = Keyboard.Email,
				TextColor = Colors.White
			};
			// CursorColorProperty applies only on iOS.
			emailEntry.SetValue(iOSEntry.CursorColorProperty, FindResource("SecondaryGreenColor"));
			emailEntry.SetBinding(Entry.TextProperty, new Binding("SignupVM.Email", BindingMode.TwoWay));
			// The page's email handler runs on each keystroke, independently of the behavior.
			emailEntry.TextChanged += root.ValidateSignupEmail;

			var emailValidation = new EmailValidationBehavior
			{
				Flags = ValidationFlags.ValidateOnValueChanged,
				InvalidStyle = (Style)FindResource("InvalidInputEntryStyle"),
				ValidStyle = (Style)FindResource("ValidInputEntryStyle")
			};
			// The validator's Value binds two-way to SignupVM.Email, so it both reads and can
			// write the view-model value.
			emailValidation.SetBinding(ValidationBehavior.ValueProperty, new Binding("SignupVM.Email", BindingMode.TwoWay));

			// The 78-unit bottom margin sets the gap between the email field and the continue
			// button.
			var emailInput = new SfTextInputLayout
			{
				Margin = new Thickness(0.0, 0.0, 0.0, 78.0),
				ContainerBackground = new SolidColorBrush((Color)FindResource("InputLayoutBGColor")),
				ContainerType = ContainerType.Filled,
				EnableHintAnimation = true,
				ErrorText = "Enter a valid email address",
				FocusedStrokeThickness = 0.0,
				Hint = "Email",
				IsHintAlwaysFloated = false,
				OutlineCornerRadius = 8.0,
				ShowHint = true,
				Stroke = Colors.Transparent,
				UnfocusedStrokeThickness = 0.0,
				HintLabelStyle = new LabelStyle
				{
					TextColor = Colors.White
				},
				ErrorLabelStyle = new LabelStyle
				{
					TextColor = (Color)FindResource("TextDangerColor")
				},
				Behaviors =
				{
					emailValidation
				},
				Content = emailEntry
			};
			// One-way: the layout only displays SignupVM.IsEmailError and never writes it.
			emailInput.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("SignupVM.IsEmailError", BindingMode.OneWay));

			var continueButton = new ContinueButton
			{
				Margin = new Thickness(0.0),
				ButtonBackgroundColor = (Color)FindResource("PrimaryGreenColor"),
				Icon = ActionButtonIcon.Forward
			};
			// ContinueBtn_Clicked handles the click. Moving to the second step happens only if the
			// page or view model sets IsSignupFirstTabVisible to false.
			continueButton.Clicked += root.ContinueBtn_Clicked;

			var emailStack = new VerticalStackLayout
			{
				Margin = new Thickness(0.0, 16.0, 0.0, 0.0),
				Spacing = 24.0,
				Children =
				{
					new Label
					{
						// Color(193, 193, 193) takes 0–255 channels, giving the same grey as
						// #C1C1C1 in the new-password sheet.
						FontFamily = (string)FindResource("HVMedium"),
						FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
						Text = "Signup",
						TextColor = new Color(193, 193, 193)
					},
					new Label
					{
						FontFamily = (string)FindResource("HVMedium"),
						FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
						Text = "What's your email address?"
					},
					emailInput,
					continueButton
				}
			};
			// Row 2 of the tab grid sits below the 16-unit gap; the close button stays in row 0.
			Grid.SetRow(emailStack, 2);

			var firstTab = new Grid
			{
				RowDefinitions = new RowDefinitionCollection(
					new RowDefinition(GridLength.Auto),
					new RowDefinition(new GridLength(16.0)),
					new RowDefinition(GridLength.Star)),
				Behaviors =
				{
					new AnimationBehavior
					{
						// Both steps carry a fade animation behavior configured with Opacity 0.6.
						AnimationType = new FadeAnimation
						{
							Opacity = 0.6
						}
					}
				},
				Children =
				{
					closeButton,
					emailStack
				}
			};
			// Both tabs use row 1, so they overlap and visibility alone decides which one is seen.
			Grid.SetRow(firstTab, 1);
			// The path is resolved against the sheet's binding context itself, not under SignupVM.
			firstTab.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSignupFirstTabVisible", BindingMode.OneWay));

			// Second step: name and password
			var backButton = new ImageButton
			{
				HeightRequest = 20.0,
				HorizontalOptions = LayoutOptions.Start,
				Source = ImageSource.FromFile("back_red.png"),
				VerticalOptions = LayoutOptions.Start
			};
			// BackBottomSheetBtn_Clicked handles going back; this code only attaches it.
			backButton.Clicked += root.BackBottomSheetBtn_Clicked;

			var emailSpan = new Span
			{
				FontFamily = (string)FindResource("HVMedium"),
				TextColor = (Color)FindResource("PrimaryGreenColor")
			};
			// The " {0}" format adds a leading space, so for an Email value E the three spans read
			// "Using E to login".
			emailSpan.SetBinding(Span.TextProperty, new Binding("SignupVM.Email", BindingMode.OneWay, stringFormat: " {0}"));

			var usingEmailLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
				FormattedText = new FormattedString
				{
					Spans =
					{
						new Span
						{
							// HVRegular on the fixed spans sets them apart from the HVMedium,
							// green email span.
							FontFamily = (string)FindResource("HVRegular"),
							Text = "Using"
						},
						emailSpan,
						new Span
						{
							FontFamily = (string)FindResource("HVRegular"),
							Text = " to login"
						}
					}
				}
			};

			var nameEntry = new Entry
			{
				IsSpellCheckEnabled = false,
				TextColor = Colors.White
			};
			nameEntry.SetValue(iOSEntry.CursorColorProperty, FindResource("SecondaryGreenColor"));
			nameEntry.SetBinding(Entry.TextProperty, new Binding("SignupVM.Name", BindingMode.TwoWay));
			nameEntry.TextChanged += root.ValidateSignupName;

			// MinimumLength 1 makes an empty name invalid, while any single character passes.
			var nameValidation = new TextValidationBehavior
			{
				Flags = ValidationFlags.ValidateOnValueChanged,
				InvalidStyle = (Style)FindResource("InvalidInputEntryStyle"),
				MinimumLength = 1,
				ValidStyle = (Style)FindResource("ValidInputEntryStyle")
			};
			// Two-way like the other signup validators, bound to the same SignupVM.Name as the
			// entry.
			nameValidation.SetBinding(ValidationBehavior.ValueProperty, new Binding("SignupVM.Name", BindingMode.TwoWay));

			var nameInput = new SfTextInputLayout
			{
				ContainerBackground = new SolidColorBrush((Color)FindResource("InputLayoutBGColor")),
				ContainerType = ContainerType.Filled,
				EnableHintAnimation = true,
				ErrorText = "Name is required",
				FocusedStrokeThickness = 0.0,
				Hint = "Name",
				IsHintAlwaysFloated = false,
				OutlineCornerRadius = 8.0,
				ShowHint = true,
				Stroke = Colors.Transparent,
				UnfocusedStrokeThickness = 0.0,
				HintLabelStyle = new LabelStyle
				{
					TextColor = Colors.White
				},
				ErrorLabelStyle = new LabelStyle
				{
					TextColor = (Color)FindResource("TextDangerColor")
				},
				Behaviors =
				{
					nameValidation
				},
				Content = nameEntry
			};
			// SignupVM.IsNameError shows "Name is required" under the field.
			nameInput.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("SignupVM.IsNameError", BindingMode.OneWay));

			var passwordEntry = new Entry
			{
				IsPassword = true,
				IsSpellCheckEnabled = false,
				TextColor = Colors.White
			};
			passwordEntry.SetValue(iOSEntry.CursorColorProperty, FindResource("SecondaryGreenColor"));
			passwordEntry.SetBinding(Entry.TextProperty, new Binding("SignupVM.Password", BindingMode.TwoWay));
			// The page's password handler runs on every keystroke.
			passwordEntry.TextChanged += root.ValidateSignupPassword;

			// MinimumLength 6 matches the ErrorText. For example, a 5-character password is
			// invalid.
			var passwordValidation = new TextValidationBehavior
			{
				Flags = ValidationFlags.ValidateOnValueChanged,
				InvalidStyle = (Style)FindResource("InvalidInputEntryStyle"),
				MinimumLength = 6,
				ValidStyle = (Style)FindResource("ValidInputEntryStyle")
			};
			passwordValidation.SetBinding(ValidationBehavior.ValueProperty, new Binding("SignupVM.Password", BindingMode.TwoWay));

			var passwordInput = new SfTextInputLayout
			{
				ContainerBackground = new SolidColorBrush((Color)FindResource("InputLayoutBGColor")),
				ContainerType = ContainerType.Filled,
				EnableHintAnimation = true,
				EnablePasswordVisibilityToggle = true,
				ErrorText = "Password length should be 6 or more characters",
				FocusedStrokeThickness = 0.0,
				Hint = "Password",
				IsHintAlwaysFloated = false,
				OutlineCornerRadius = 8.0,
				ShowHint = true,
				Stroke = Colors.Transparent,
				UnfocusedStrokeThickness = 0.0,
				HintLabelStyle = new LabelStyle
				{
					TextColor = Colors.White
				},
				ErrorLabelStyle = new LabelStyle
				{
					TextColor = (Color)FindResource("TextDangerColor")
				},
				Behaviors =
				{
					passwordValidation
				},
				Content = passwordEntry
			};
			// Same pattern as the name field: SignupVM.IsPasswordError drives the error line shown
			// under the password.
			passwordInput.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("SignupVM.IsPasswordError", BindingMode.OneWay));

			var signupButton = new ContinueButton
			{
				Margin = new Thickness(0.0, 4.0, 0.0, 0.0),
				ButtonBackgroundColor = (Color)FindResource("PrimaryGreenColor"),
				Icon = ActionButtonIcon.Forward
			};
			// Submitting the signup is left to the page's SignupBtn_Clicked.
			signupButton.Clicked += root.SignupBtn_Clicked;

			var detailsStack = new VerticalStackLayout
			{
				Margin = new Thickness(0.0, 16.0, 0.0, 0.0),
				Spacing = 24.0,
				Children =
				{
					new Label
					{
						FontFamily = (string)FindResource("HVMedium"),
						FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
						Text = "Signup",
						TextColor = new Color(193, 193, 193)
					},
					usingEmailLabel,
					new VerticalStackLayout
					{
						Children =
						{
							nameInput,
							passwordInput
						}
					},
					signupButton
				}
			};
			Grid.SetRow(detailsStack, 2);

			var secondTab = new Grid
			{
				RowDefinitions = new RowDefinitionCollection(
					new RowDefinition(GridLength.Auto),
					new RowDefinition(new GridLength(16.0)),
					new RowDefinition(GridLength.Star)),
				Behaviors =
				{
					new AnimationBehavior
					{
						AnimationType = new FadeAnimation
						{
							Opacity = 0.6
						}
					}
				},
				Children =
				{
					backButton,
					detailsStack
				}
			};
			Grid.SetRow(secondTab, 1);
			// The cast requires InvertBoolConverter to resolve to an IValueConverter. If the key
			// is missing everywhere, FindResource throws first.
			secondTab.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSignupFirstTabVisible", BindingMode.OneWay, (IValueConverter)FindResource("InvertBoolConverter")));

			// Outer grid: row 0 (Auto) stays empty and both tabs share the star row.
			// BackgroundColor is a local value, so it outranks any matching setter in
			// BottomSheetDialogGridStyle.
			return new Grid
			{
				Padding = new Thickness(24.0),
				BackgroundColor = (Color)FindResource("PrimaryBG"),
				RowDefinitions = new RowDefinitionCollection(
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Star)),
				Style = (Style)FindResource("BottomSheetDialogGridStyle"),
				Children =
				{
					firstTab,
					secondTab
				}
			};
		}

		/// <summary>
		/// Searches the page's own resources, then the application's. The indexer throws
		/// KeyNotFoundException for a key found in neither, and a null Application.Current throws
		/// as well.
		/// </summary>
		private object FindResource(string key)
		{
			if (root.Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			return Application.Current.Resources[key];
		}
	}
}

/*
 * Builds the new-password bottom sheet: a back button that returns to code verification, two
 * titles, a password and a confirm-password input, and a Done button that calls CreateNewPassword.
 * One helper builds both inputs. It binds the entry text, a minimum-length validator and the error
 * flag to RecoveryVM paths that the caller passes in. Resources come from the page first, then
 * from the application.
 */
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using MyDay.Controls;
using Syncfusion.Maui.Core;
using System;
using static Microsoft.Maui.ApplicationModel.Permissions;
using iOSEntry = Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Entry;

namespace MyDay;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WelcomePage : Microsoft.Maui.Controls.ContentPage
{
	/// <summary>
	/// Used as the factory of NewPasswordBottomSheetTemplate, so each call returns a new tree. The
	/// outer grid has no row definitions, so the content grid fills its single row.
	/// </summary>
	private View LoadNewPasswordTemplate()
	{
		var sheet = new Grid
		{
			Padding = new Thickness(24),
			BackgroundColor = (Color)FindStaticResource("PrimaryBG"),
			Style = (Style)FindStaticResource("BottomSheetDialogGridStyle")
		};

		var content = new Grid
		{
			RowDefinitions = new RowDefinitionCollection(
				new RowDefinition(GridLength.Auto),
				new RowDefinition(new GridLength(16)),
				new RowDefinition(GridLength.Star))
		};

		var backButton = new ImageButton
		{
			HeightRequest = 20,
			HorizontalOptions = LayoutOptions.Start,
			Source = ImageSource.FromFile("back_red.png"),
			VerticalOptions = LayoutOptions.Start
		};
		// Leaving this sheet is handled by the page's GoBackToCodeVerify handler.
		backButton.Clicked += GoBackToCodeVerify;
		content.Children.Add(backButton);

		var body = new VerticalStackLayout
		{
			Margin = new Thickness(0, 16, 0, 0),
			Spacing = 24
		};
		Grid.SetRow(body, 2);

		body.Children.Add(new Label
		{
			FontFamily = (string)FindStaticResource("HVMedium"),
			FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
			Text = "Password",
			TextColor = Color.FromArgb("#C1C1C1")
		});

		body.Children.Add(new Label
		{
			FontFamily = (string)FindStaticResource("HVMedium"),
			FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
			Text = "Create New Password"
		});

		var inputs = new VerticalStackLayout();
		// Both inputs share the helper's 6-character minimum. The confirm field's mismatch message
		// depends on RecoveryVM.IsNewConfirmPasswordError, which this helper only displays.
		inputs.Children.Add(CreatePasswordInput(
			"Password",
			"Password length should be 6 or more characters",
			"RecoveryVM.IsNewPasswordError",
			"RecoveryVM.NewPassword",
			ValidateNewPassword));
		inputs.Children.Add(CreatePasswordInput(
			"Confirm Password",
			"Passwords do not match",
			"RecoveryVM.IsNewConfirmPasswordError",
			"RecoveryVM.NewPasswordConfirmed",
			ValidateNewConfirmPassword));
		body.Children.Add(inputs);

		var doneButton = new ContinueButton
		{
			ButtonBackgroundColor = (Color)FindStaticResource("PrimaryGreenColor"),
			Icon = ActionButtonIcon.Forward
		};
		doneButton.Clicked += CreateNewPassword;
		// The button shows its working state while IsBusy is true. IsBusy is read from the context
		// root, not from under RecoveryVM.
		doneButton.SetBinding(ContinueButton.IsWorkingProperty, "IsBusy", BindingMode.OneWay);
		doneButton.SetValue(ContinueButton.TextProperty, "Done");
		body.Children.Add(doneButton);

		content.Children.Add(body);
		sheet.Children.Add(content);
		return sheet;
	}

	/// <summary>
	/// errorPath feeds HasError one-way, so the layout only displays the flag. valuePath is bound
	/// two-way to both the entry's Text and the validator's Value.
	/// </summary>
	private SfTextInputLayout CreatePasswordInput(string hint, string errorText, string errorPath, string valuePath, EventHandler<TextChangedEventArgs> textChanged)
	{
		var inputLayout = new SfTextInputLayout
		{
			ContainerBackground = new SolidColorBrush((Color)FindStaticResource("InputLayoutBGColor")),
			ContainerType = ContainerType.Filled,
			EnableHintAnimation = true,
			EnablePasswordVisibilityToggle = true,
			ErrorText = errorText,
			FocusedStrokeThickness = 0
		};
		inputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, errorPath, BindingMode.OneWay);
		inputLayout.Hint = hint;
		inputLayout.IsHintAlwaysFloated = false;
		inputLayout.OutlineCornerRadius = 8;
		inputLayout.ShowHint = true;
		inputLayout.Stroke = Colors.Transparent;
		inputLayout.UnfocusedStrokeThickness = 0;
		inputLayout.HintLabelStyle = new LabelStyle { TextColor = Colors.White };
		inputLayout.ErrorLabelStyle = new LabelStyle { TextColor = (Color)FindStaticResource("TextDangerColor") };

		var validation = new TextValidationBehavior
		{
			Flags = ValidationFlags.ValidateOnValueChanged,
			InvalidStyle = (Style)FindStaticResource("InvalidInputEntryStyle"),
			MinimumLength = 6,
			ValidStyle = (Style)FindStaticResource("ValidInputEntryStyle")
		};
		// Two-way, so the behavior and the entry both read and write the same view-model property.
		validation.SetBinding(ValidationBehavior.ValueProperty, valuePath, BindingMode.TwoWay);
		inputLayout.Behaviors.Add(validation);

		var entry = new Entry();
		entry.SetValue(iOSEntry.CursorColorProperty, FindStaticResource("SecondaryGreenColor"));
		entry.IsPassword = true;
		entry.IsSpellCheckEnabled = false;
		entry.SetBinding(Entry.TextProperty, valuePath, BindingMode.TwoWay);
		// The caller's handler, such as ValidateNewPassword, runs on every text change of this
		// entry.
		entry.TextChanged += textChanged;
		entry.TextColor = Colors.White;
		inputLayout.Content = entry;

		return inputLayout;
	}

	/// <summary>
	/// With no current application this returns null. When the application exists, a key absent
	/// from both dictionaries throws KeyNotFoundException.
	/// </summary>
	private object FindStaticResource(string key)
	{
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;
		return Application.Current?.Resources[key];
	}
}

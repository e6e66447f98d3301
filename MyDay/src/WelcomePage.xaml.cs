using System.Reactive.Linq;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using TORLERO.Core.Startup;
using MyDay.Extensions;
using MyDay.Models;
using MyDay.ViewModels;
using MyDay.Views;
using ReactiveUI;
using Syncfusion.Maui.Core;

namespace MyDay;

/// <summary>
///     Represents the Welcome page. The main entry point for users to sign up, log in, or recover their accounts.
/// </summary>
[XamlFilePath("Views\\WelcomePage.xaml")]
public partial class WelcomePage : global::Microsoft.Maui.Controls.ContentPage
{
	/// <summary>
	///     Gets the ViewModel containing all application logic for the Welcome screen.
	/// </summary>
	public WelcomeViewModel ViewModel { get; private set; }

	/// <summary>
	///     Initializes a new instance of the <see cref="WelcomePage" /> class.
	/// </summary>
	public WelcomePage()
	{
		// Set ViewModel here before it will be used in the InitializeComponent()
		ViewModel = CoreApp.Instance.GetService<WelcomeViewModel>();

		BindingContext = ViewModel;

		// Initialize the component after ViewModel instantiation
		InitializeComponent();

		// Hide the navigation bar for this page in iOS
		NavigationPage.SetHasNavigationBar(this, false);
	}

	/// <summary>
	///     Called when the page appears on the screen.
	///     Subscribes to relevant messages and triggers the initial welcome animation.
	/// </summary>
	protected override void OnAppearing()
	{
		base.OnAppearing();

		// Subscribe to various close reguest
		MessagingCenter.Instance.Subscribe<LoginViewModel>(this, "HideBottomSheet", _ => { this.HideBottomSheet(); });
		MessagingCenter.Instance.Subscribe<SignupViewModel>(this, "HideBottomSheet", _ => { this.HideBottomSheet(); });
		MessagingCenter.Instance.Subscribe<ForgotPasswordViewModel>(this, "HideBottomSheet", _ => { this.HideBottomSheet(); });

		// Perform the welcome animation
		MainThread.BeginInvokeOnMainThread(async () =>
		{
			await ShortLogoImage.ScaleTo(1.3, 500, Easing.SinInOut);

			// Wait for 1 second to allow the zoomed-in logo to be visible for a moment
			await Task.Delay(1000);

			await Task.WhenAll(ShortLogoImage.FadeTo(0, 0), ShortLogoImage.ScaleTo(10, 0),
				IntroPagesCarousel.FadeTo(0, 0), indicatorView.FadeTo(0, 0));

			await ShortLogoImage.ScaleTo(1d, 600, Easing.CubicOut);
			await ShortLogoImage.FadeTo(1, 600, Easing.CubicOut);

			await IntroPagesCarousel.FadeTo(1, 400, Easing.SinInOut);
			await indicatorView.FadeTo(1, 400, Easing.SinInOut);
		});
	}

	/// <summary>
	///     Called when the page disappears from the screen.
	///     Unsubscribes from messages to prevent memory leaks.
	/// </summary>
	protected override void OnDisappearing()
	{
		// Unsubscribe from all subscribed requests to prevent memory leaks
		MessagingCenter.Instance.Unsubscribe<LoginViewModel>(this, "HideBottomSheet");
		MessagingCenter.Instance.Unsubscribe<SignupViewModel>(this, "HideBottomSheet");
		MessagingCenter.Instance.Unsubscribe<ForgotPasswordViewModel>(this, "HideBottomSheet");

		base.OnDisappearing();
	}

	/// <summary>
	///     Handles the Clicked event for the email continue button.
	///     Shows the signup bottom sheet.
	/// </summary>
	/// <param name="sender">The source of the event, in this case, the button.</param>
	/// <param name="e">The event arguments, which are standard for a click event and empty.</param>
	private void ContinueEmailBtn_Clicked(object sender, EventArgs e)
	{
		this.ShowBottomSheet(GetBottomSheetView(SignupBottomSheetTemplate, ViewModel));
	}

	/// <summary>
	///     Handles the Tapped event for the close signup sheet button.
	///     Hides the signup bottom sheet.
	/// </summary>
	/// <param name="sender">The source of the event, in this case, the button.</param>
	/// <param name="e">The event arguments, which are standard for a tap gesture and empty.</param>
	private void CloseBottomSheetBtn_Tapped(object sender, TappedEventArgs e)
	{
		this.HideBottomSheet();
	}

	/// <summary>
	///     Handles the Clicked event for the close or back button.
	///     Hides the signup bottom sheet.
	/// </summary>
	/// <param name="sender">The source of the event, in this case, the button.</param>
	/// <param name="e">The event arguments, which are standard for a click event and empty.</param>
	private void CloseBottomSheetBtn_Clicked(object sender, EventArgs e)
	{
		this.HideBottomSheet();
	}

	/// <summary>
	///     Handles the Clicked event to switch back to the login bottom sheet.
	/// </summary>
	/// <param name="sender">The source of the event, in this case, the button.</param>
	/// <param name="e">The event arguments, which are standard for a click event and empty.</param>
	private void GoBackToLogin(object sender, EventArgs e)
	{
		ViewModel.RecoveryVM.ClearFields();

		this.HideBottomSheet();
		this.ShowBottomSheet(GetBottomSheetView(LoginBottomSheetTemplate, ViewModel));
	}

	/// <summary>
	///     Handles the Clicked event to go back to the first tab in the signup bottom sheet.
	/// </summary>
	/// <param name="sender">The source of the event, in this case, the button.</param>
	/// <param name="e">The event arguments, which are standard for a click event and empty.</param>
	private void BackBottomSheetBtn_Clicked(object sender, EventArgs e)
	{
		ViewModel.IsSignupFirstTabVisible = true;
	}

	/// <summary>
	///     Handles the Clicked event to continue from the first signup tab (email) to the second (password).
	/// </summary>
	/// <param name="sender">The source of the event, in this case, the button.</param>
	/// <param name="e">The event arguments, which are standard for a click event and empty.</param>
	private void ContinueBtn_Clicked(object sender, EventArgs e)
	{
		ValidateSignupEmail(sender, null);

		if (ViewModel.SignupVM.IsEmailError == false && ViewModel.IsSignupFirstTabVisible)
			ViewModel.IsSignupFirstTabVisible = false;
	}

	/// <summary>
	///     Creates a new content view from a data template and sets its binding context.
	/// </summary>
	/// <param name="template">The DataTemplate to create the view from.</param>
	/// <param name="bindingContext">The ViewModel to use as the binding context for the new view.</param>
	/// <returns>A fully initialized Microsoft.Maui.Controls.View.</returns>
	private View GetBottomSheetView(DataTemplate template, object bindingContext)
	{
		var templateView = (View)template.CreateContent();
		templateView.BindingContext = bindingContext;
		return templateView;
	}

	/// <summary>
	///     Handles the Tapped event for the "Sign In" label, showing the login sheet.
	/// </summary>
	/// <param name="sender">The source of the event, the label control.</param>
	/// <param name="e">The event arguments.</param>
	private void LoginSheetBtn_Tapped(object sender, TappedEventArgs e)
	{
		this.ShowBottomSheet(GetBottomSheetView(LoginBottomSheetTemplate, ViewModel));
	}

	/// <summary>
	///     Handles the Tapped event for the "Later" label, skipping login/signup.
	/// </summary>
	/// <param name="sender">The source of the event, the label control.</param>
	/// <param name="e">The event arguments.</param>
	private async void LaterBtn_Tapped(object sender, TappedEventArgs e)
	{
		Application.Current.MainPage = new NavigationPage(new TodosPage());
	}

	/// <summary>
	///     Handles the Clicked event for the signup button.
	/// </summary>
	/// <param name="sender">The source of the event, in this case, the button.</param>
	/// <param name="e">The event arguments, which are standard for a click event and empty.</param>
	private void SignupBtn_Clicked(object sender, EventArgs e)
	{
		if (ViewModel.SignupVM.IsNameError == false && ViewModel.SignupVM.IsEmailError == false &&
		    ViewModel.SignupVM.IsPasswordError == false)
		{
			ViewModel.IsBusy = true;

			ViewModel.SignupVM.HandleSignup()
				.ObserveOn(RxApp.MainThreadScheduler)
				.Finally(() => ViewModel.IsBusy = false)
				.Subscribe(async _ =>
				{
					ViewModel.IsBusy = false;

					await Navigation.PushAsync(new TodosPage());
				});
		}
		else
		{
			ValidateSignupEmail(sender, null);
			ValidateSignupPassword(sender, null);
		}
	}

	/// <summary>
	///     Validates the signup name text field for emptiness.
	/// </summary>
	private void ValidateSignupName(object sender, TextChangedEventArgs e)
	{
		if (!string.IsNullOrEmpty(ViewModel.SignupVM.Name))
			ViewModel.SignupVM.IsNameError = false;
		else
			ViewModel.SignupVM.IsNameError = true;
	}

	/// <summary>
	///     Validates the signup email text field for a basic email format.
	/// </summary>
	private void ValidateSignupEmail(object sender, TextChangedEventArgs e)
	{
		if (!string.IsNullOrWhiteSpace(ViewModel.SignupVM.Email) && ViewModel.SignupVM.Email.Contains('@') &&
		    ViewModel.SignupVM.Email.Contains('.'))
			ViewModel.SignupVM.IsEmailError = false;
		else
			ViewModel.SignupVM.IsEmailError = true;
	}

	/// <summary>
	///     Validates the signup password text field for a minimum length.
	/// </summary>
	private void ValidateSignupPassword(object sender, TextChangedEventArgs e)
	{
		if (!string.IsNullOrWhiteSpace(ViewModel.SignupVM.Password) && ViewModel.SignupVM.Password.Length >= 6)
			ViewModel.SignupVM.IsPasswordError = false;
		else
			ViewModel.SignupVM.IsPasswordError = true;
	}

	/// <summary>
	///     Handles the Clicked event for the login button.
	/// </summary>
	/// <param name="sender">The source of the event, in this case, the button.</param>
	/// <param name="e">The event arguments, which are standard for a click event and empty.</param>
	private void LoginBtn_Clicked(object sender, EventArgs e)
	{
		ValidateLoginEmail(sender, null);
		ValidateLoginPassword(sender, null);

		// Proceed with the login action only if validation passes
		if (!(ViewModel.LoginVM.IsEmailError || ViewModel.LoginVM.IsPasswordError))
		{
			ViewModel.IsBusy = true;

			ViewModel.LoginVM.HandleLogin()
				.ObserveOn(RxApp.MainThreadScheduler)
				.Finally(() => ViewModel.IsBusy = false)
				.Subscribe(async _ => { await Navigation.PushAsync(new TodosPage()); });
		}
	}

	/// <summary>
	///     Validates the login email text field for a basic email format.
	/// </summary>
	private void ValidateLoginEmail(object sender, TextChangedEventArgs e)
	{
		if (!string.IsNullOrWhiteSpace(ViewModel.LoginVM.Email) && ViewModel.LoginVM.Email.Contains('@') &&
		    ViewModel.LoginVM.Email.Contains('.'))
			ViewModel.LoginVM.IsEmailError = false;
		else
			ViewModel.LoginVM.IsEmailError = true;
	}

	/// <summary>
	///     Validates the login password text field for a minimum length.
	/// </summary>
	private void ValidateLoginPassword(object sender, TextChangedEventArgs e)
	{
		if (!string.IsNullOrWhiteSpace(ViewModel.LoginVM.Password) && ViewModel.LoginVM.Password.Length >= 6)
			ViewModel.LoginVM.IsPasswordError = false;
		else
			ViewModel.LoginVM.IsPasswordError = true;
	}

	/// <summary>
	///     Handles the Tapped event for the "Forgot Password" label.
	/// </summary>
	/// <param name="sender">The source of the event, the label control.</param>
	/// <param name="e">The event arguments, which are standard for a tap event.</param>
	private void ForgotPasswordBtn_Tapped(object sender, TappedEventArgs e)
	{
		this.HideBottomSheet();
		this.ShowBottomSheet(GetBottomSheetView(ForgotPasswordBottomSheetTemplate, ViewModel));
	}

	/// <summary>
	///     Handles the Clicked event to go back to the initial forgot password screen.
	/// </summary>
	/// <param name="sender">The source of the event, in this case, the button.</param>
	/// <param name="e">The event arguments, which are standard for a click event and empty.</param>
	private void GoBackToForgotPass(object sender, EventArgs e)
	{
		this.HideBottomSheet();
		this.ShowBottomSheet(GetBottomSheetView(ForgotPasswordBottomSheetTemplate, ViewModel));
	}


	/// <summary>
	///     Validates the recovery's email.
	/// </summary>
	private void ValidateRecoverEmail(object sender, TextChangedEventArgs e)
	{
		if (!string.IsNullOrWhiteSpace(ViewModel.RecoveryVM.Email) && ViewModel.RecoveryVM.Email.Contains('@') &&
		    ViewModel.RecoveryVM.Email.Contains('.'))
			ViewModel.RecoveryVM.IsEmailError = false;
		else
			ViewModel.RecoveryVM.IsEmailError = true;
	}

	/// <summary>
	///     Handle the Clicked to send email code and show the code verification bottom sheet.
	/// </summary>
	private void SendPasswordCode(object sender, EventArgs e)
	{
		ValidateRecoverEmail(sender, null);

		if (!ViewModel.RecoveryVM.IsEmailError)
		{
			ViewModel.IsBusy = true;

			ViewModel.RecoveryVM.RequestPasswordReset()
				.ObserveOn(RxApp.MainThreadScheduler)
				.Finally(() => ViewModel.IsBusy = false)
				.Subscribe(_ =>
				{
					this.HideBottomSheet();
					this.ShowBottomSheet(GetBottomSheetView(CodeVerificationBottomSheetTemplate, ViewModel));
				});
		}
	}

	/// <summary>
	///     Validates the verification code.
	/// </summary>
	private void ValidateCode(object sender, TextChangedEventArgs e)
	{
		if (!string.IsNullOrWhiteSpace(ViewModel.RecoveryVM.Code) && ViewModel.RecoveryVM.Code.Length >= 5)
			ViewModel.RecoveryVM.IsCodeError = false;
		else
			ViewModel.RecoveryVM.IsCodeError = true;
	}

	/// <summary>
	///     Handles the Clicked event to verify the code and continue to the new password bottom sheet.
	/// </summary>
	private void VerifyResetCode(object sender, EventArgs e)
	{
		ValidateCode(sender, null);

		if (ViewModel.RecoveryVM.IsCodeError == false && int.TryParse(ViewModel.RecoveryVM.Code, out int _))
		{
			ViewModel.IsBusy = true;

			this.HideBottomSheet();
			this.ShowBottomSheet(GetBottomSheetView(NewPasswordBottomSheetTemplate, ViewModel));

			ViewModel.IsBusy = false;
		}
	}

	/// <summary>
	///     Handles the Clicked event to go back to the code verification bottom sheet.
	/// </summary>
	private void GoBackToCodeVerify(object sender, EventArgs e)
	{
		this.HideBottomSheet();
		this.ShowBottomSheet(GetBottomSheetView(CodeVerificationBottomSheetTemplate, ViewModel));
	}

	/// <summary>
	///     Handles the Clicked event to create a new password, then go back to the login sheet with a toast for the successfully changed password.
	/// </summary>
	private void CreateNewPassword(object sender, EventArgs e)
	{
		ValidateNewPassword(sender, null);
		ValidateNewConfirmPassword(sender, null);

		if (!ViewModel.RecoveryVM.IsNewPasswordError && !ViewModel.RecoveryVM.IsNewConfirmPasswordError)
		{
			ViewModel.IsBusy = true;

			ViewModel.RecoveryVM.SubmitPasswordReset()
				.ObserveOn(RxApp.MainThreadScheduler)
				.Finally(() => ViewModel.IsBusy = false)
				.Subscribe(async _ =>
				{
					ViewModel.RecoveryVM.ClearFields();

					this.HideBottomSheet();
					this.ShowBottomSheet(GetBottomSheetView(LoginBottomSheetTemplate, ViewModel));

					var cancellationTokenSource = new CancellationTokenSource();
					string text = "Password change successfully";
					ToastDuration duration = ToastDuration.Short;
					double fontSize = 14;

					await Toast.Make(text, duration, fontSize).Show(cancellationTokenSource.Token);
				});
		}
	}

	/// <summary>
	///     Validates the new password.
	/// </summary>
	private void ValidateNewPassword(object sender, TextChangedEventArgs e)
	{
		if (!string.IsNullOrWhiteSpace(ViewModel.RecoveryVM.NewPassword) && ViewModel.RecoveryVM.NewPassword.Length >= 6)
			ViewModel.RecoveryVM.IsNewPasswordError = false;
		else
			ViewModel.RecoveryVM.IsNewPasswordError = true;
	}

	/// <summary>
	///     Validates the new confirm password.
	/// </summary>
	private void ValidateNewConfirmPassword(object sender, TextChangedEventArgs e)
	{
		if (!string.IsNullOrWhiteSpace(ViewModel.RecoveryVM.NewPasswordConfirmed) &&
		    string.Equals(ViewModel.RecoveryVM.NewPasswordConfirmed, ViewModel.RecoveryVM.NewPassword))
			ViewModel.RecoveryVM.IsNewConfirmPasswordError = false;
		else
			ViewModel.RecoveryVM.IsNewConfirmPasswordError = true;
	}
}

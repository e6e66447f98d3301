/*
 * Runs the forgotten-password flow in three steps: RequestPasswordReset asks for a reset code,
 * SubmitPasswordReset sends the code with a new password, and SubmitPasswordChange sends a new
 * password without a code. All three follow one pattern. They flag empty fields and return an
 * empty sequence, then hide the bottom sheet. Online, they POST through RestClient and pass errors
 * to CatchAlert. Offline, they show an alert on the dispatcher. Email, Code and the password
 * fields stay on the instance between steps, so the later calls reuse the Email entered for the
 * first.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Api.DTO.Requests;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TORLERO.Core.DTO.Request;
using TORLERO.Core.DTO.Response;
using TORLERO.Core.Extensions;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using MyDay.Data;
using MyDay.Helpers;
using MyDay.ViewModels.Base;

namespace MyDay.ViewModels
{
    public partial class ForgotPasswordViewModel : ViewModelBase
    {
        private readonly IConnectivity _connectivity;
        private readonly IDispatcher _dispatcher;

        /// <summary>
        /// The attributes here are not evaluated by the methods below; they only test Email for
        /// null or whitespace.
        /// </summary>
        [ObservableProperty]
        [Required(ErrorMessage = "Email is required")]
        [EmailAddress(ErrorMessage = "Enter a valid email")]
        private string email;

        [ObservableProperty] private string code;

        [ObservableProperty] private string newPassword;

        [ObservableProperty] private string newPasswordConfirmed;

        /// <summary>
        /// Each error flag is recomputed at the start of a submit and keeps its value until the
        /// next attempt.
        /// </summary>
        [ObservableProperty] private bool isEmailError;

        [ObservableProperty] private bool isCodeError;

        [ObservableProperty] private bool isNewPasswordError;

        [ObservableProperty] private bool isNewConfirmPasswordError;

        public ForgotPasswordViewModel(IConnectivity connectivity, IDispatcher dispatcher) : base(dispatcher)
        {
            _connectivity = connectivity;
            _dispatcher = dispatcher;

            IsBusy = false;
        }

        public IObservable<Unit> RequestPasswordReset()
        {
            // The flag is assigned before the early return so the view can show it even when
            // nothing is sent; an address of only spaces counts as missing.
            IsEmailError = string.IsNullOrWhiteSpace(Email);

            if (IsEmailError) return Observable.Empty<Unit>();

            // Sent before the connectivity check, so the sheet is hidden on both the online and
            // offline paths.
            MessagingCenter.Instance.Send(this, "HideBottomSheet");

            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // The server's string reply is discarded and mapped to Unit, so subscribers only
                // learn that the request finished.
                var passwordReset = RestClient
                    .Post<string>("auth/password/reset/request", new PasswordResetDto
                    {
                        Email = Email
                    })
                    .Select(_ => Unit.Default);

                return passwordReset
                    .CatchAlert();
            }

            // Offline path: the alert runs on the dispatcher, and IsBusy is reset only after the
            // user dismisses it; the empty sequence returned below completes without any request.
            _dispatcher.Dispatch(async () =>
            {
                await Application.Current.MainPage.DisplayAlert("Password Reset",
                    "You are Offline. Connect to the Internet and Try Again!", "Ok");
                IsBusy = false;
            });

            return Observable.Empty<Unit>();
        }

        public IObservable<Unit> SubmitPasswordReset()
        {
            // Both flags are computed before the combined test so every missing password field is
            // marked, not just the first.
            IsNewPasswordError = string.IsNullOrWhiteSpace(NewPassword);
            IsNewConfirmPasswordError = string.IsNullOrWhiteSpace(NewPasswordConfirmed);

            if (IsNewPasswordError || IsNewConfirmPasswordError) return Observable.Empty<Unit>();

            MessagingCenter.Instance.Send(this, "HideBottomSheet");

            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // Email and Code are sent as they stand without being checked here, and the two
                // passwords are not compared; the ! only quiets nullable warnings, since empty
                // values were rejected above.
                var submitPasswordReset = RestClient
                    .Post<string>("auth/password/reset/confirm", new ConfirmPasswordResetDto
                    {
                        Email = Email,
                        Code = Code,
                        NewPassword = NewPassword!,
                        NewPasswordConfirmed = NewPasswordConfirmed!
                    })
                    .Select(_ => Unit.Default);

                return submitPasswordReset
                    .CatchAlert();
            }

            _dispatcher.Dispatch(async () =>
            {
                await Application.Current.MainPage.DisplayAlert("Password Reset",
                    "You are Offline. Connect to the Internet and Try Again!", "Ok");
                IsBusy = false;
            });

            return Observable.Empty<Unit>();
        }

        public IObservable<Unit> SubmitPasswordChange()
        {
            IsNewPasswordError = string.IsNullOrWhiteSpace(NewPassword);
            IsNewConfirmPasswordError = string.IsNullOrWhiteSpace(NewPasswordConfirmed);

            if (IsNewPasswordError || IsNewConfirmPasswordError) return Observable.Empty<Unit>();

            MessagingCenter.Instance.Send(this, "HideBottomSheet");

            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // Same flow as SubmitPasswordReset, but it posts to the change endpoint and sends
                // no Code.
                var submitPasswordChange = RestClient
                    .Post<string>("auth/password/change/confirm", new ConfirmPasswordChangeRequest
                    {
                        Email = Email,
                        NewPassword = NewPassword!,
                        NewPasswordConfirmed = NewPasswordConfirmed!
                    })
                    .Select(_ => Unit.Default);

                return submitPasswordChange
                    .CatchAlert();
            }

            _dispatcher.Dispatch(async () =>
            {
                await Application.Current.MainPage.DisplayAlert("Password Reset",
                    "You are Offline. Connect to the Internet and Try Again!", "Ok");
                IsBusy = false;
            });

            return Observable.Empty<Unit>();
        }

        public void ClearFields()
        {
            // Only the four text fields are emptied; the error flags keep their last values.
            Email = string.Empty;
            Code = string.Empty;
            NewPassword = string.Empty;
            NewPasswordConfirmed = string.Empty;
        }
    }
}

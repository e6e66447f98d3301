/*
 * Validates the signup form and, when the device is online, registers the user and stores the
 * resulting session, returning an IObservable<Unit> to the caller. HandleSignup first sets one
 * error flag per field. It stops with an empty observable if any flag is set. Otherwise it hides
 * the bottom sheet. Online, it chains the signup request, session storage, form reset, cache clear
 * and a sync broadcast, with errors passed to CatchAlert. Offline, it shows an alert and resets
 * IsBusy.
 */
using System.Reactive;
using System.Reactive.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using DynamicData;
using TORLERO.Core.Contracts;
using TORLERO.Core.DTO.Request;
using TORLERO.Core.Extensions;
using TORLERO.Core.Models;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using MyDay.Data;
using MyDay.ViewModels.Base;
using ReactiveUI;
using Syncfusion.Maui.Core;
using System.ComponentModel.DataAnnotations;
using MyDay.Constants;

namespace MyDay.ViewModels
{
	public partial class SignupViewModel : ViewModelBase
	{
		/// <summary>
		/// Receives the login token through SetSession, and its Data supplies the user name saved
		/// to preferences after signup.
		/// </summary>
		private readonly ISessionService _sessionService;
		private readonly IConnectivity _connectivity;
		private readonly IDispatcher _dispatcher;

        [ObservableProperty]
        private bool isSignupFirstTabVisible = true;

        [ObservableProperty]
        [Required(ErrorMessage = "Name is required")]
        private string name = null!;

        [ObservableProperty]
        [Required(ErrorMessage = "Email is required")]
        [EmailAddress(ErrorMessage = "Enter a valid email")]
        private string email = null!;

        /// <summary>
        /// ConfirmPassword is computed from Password, so this makes each Password change also raise
        /// a change notification for ConfirmPassword.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ConfirmPassword))]
        [Required(ErrorMessage = "Password is required")]
        [MinLength(6, ErrorMessage = "Password should be 6 or more characters")]
        private string password = null!;

        /// <summary>
        /// Read-only and derived from Password, so it has no backing field of its own.
        /// </summary>
        public string ConfirmPassword => Password;

        /// <summary>
        /// This flag and the three below are all recomputed on every HandleSignup call, and each is
        /// true when its field fails that method's check.
        /// </summary>
        [ObservableProperty]
        bool isNameError = false;

        [ObservableProperty]
        bool isEmailError = false;

        [ObservableProperty]
        bool isPasswordError = false;

        [ObservableProperty]
        bool isConfirmPasswordError = false;

        public SignupViewModel(ISessionService sessionService, IConnectivity connectivity, IDispatcher dispatcher) :
            base(dispatcher)
        {
            _sessionService = sessionService;
            _connectivity = connectivity;
            _dispatcher = dispatcher;
        }

        public IObservable<Unit> HandleSignup()
        {
            IsNameError = string.IsNullOrEmpty(Name);
            IsEmailError = string.IsNullOrWhiteSpace(Email);
            // For example, "abc12" has length 5, so IsPasswordError becomes true.
            IsPasswordError = string.IsNullOrWhiteSpace(Password) || Password?.Length < 6;
            IsConfirmPasswordError = string.IsNullOrWhiteSpace(ConfirmPassword) || ConfirmPassword != Password;

            // If any flag is set, the empty observable completes without a value, no request is
            // made and the bottom sheet message is not sent.
            if (IsNameError || IsEmailError || IsPasswordError || IsConfirmPasswordError)
                return Observable.Empty<Unit>();


            MessagingCenter.Instance.Send(this, "HideBottomSheet");

            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // Select maps each token to the observable returned by SetSession, and Switch
                // flattens it so later steps run once the session is set.
                var signup = RestClient.SignupAndLogin( new SignupDto
                {
                    Name = Name!,
                    Email = Email!,
                    Password = Password!,
                    ConfirmPassword = ConfirmPassword!
                })
                    .Select(loginToken => _sessionService.SetSession(new SessionData(loginToken)))
                    .Switch()
                    .Do(_ =>
                    {
                        AppState.IsLoggedIn = true;
                        // Clearing the fields does not affect the preference write below, because
                        // the stored name is read from the session data.
                        Name = string.Empty;
                        Email = string.Empty;
                        Password = string.Empty;
                        Preferences.Set(KeyStrings.username_key, _sessionService.Data.UserInfo.Name);
                    });

                    // Finally runs on completion, error or disposal, so the sync message is sent
                    // even when signup fails.
                    return signup
                        .Do(_ => DataRepoHelper.ClearCache())
                        .Finally(() =>
                        {
                            MessagingCenter.Instance.Send(this, MessageStrings.SYNC_AND_CACHE);
                        })
                    .Do(_ =>
                    {
                        MainThread.InvokeOnMainThreadAsync(() =>
                        {
                        });
                    })
                    .CatchAlert();

            }
            else
            {
                // The alert is awaited before IsBusy is reset, so the busy state clears only after
                // the user dismisses it.
                _dispatcher.Dispatch(async () =>
                {
                    await Application.Current?.MainPage?.DisplayAlert("Sign Up", "You are offline. Connect to the Internet and Try Again!", "Ok")!;
                    IsBusy = false;
                });
                return Observable.Empty<Unit>();
            }
        }
    }
}

/*
 * Signs a user in. HandleLogin first checks that email and password are filled in, then hides the
 * bottom sheet. When online, it logs in through RestClient, stores the returned token as the
 * session, marks the app as logged in and saves the user's name. Offline, it shows an alert
 * through the dispatcher and returns an empty sequence.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using CommunityToolkit.Mvvm.ComponentModel;
using TORLERO.Core.Contracts;
using TORLERO.Core.DTO.Request;
using TORLERO.Core.DTO.Response;
using TORLERO.Core.Extensions;
using TORLERO.Core.Models;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using MyDay.Data;
using MyDay.Helpers;
using MyDay.ViewModels.Base;
using MyDay.Constants;

namespace MyDay.ViewModels
{
    public partial class LoginViewModel : ViewModelBase
    {
        private readonly ISessionService _sessionService;
        private readonly IConnectivity _connectivity;
        private readonly IDispatcher _dispatcher;

        [ObservableProperty]
        [Required(ErrorMessage = "Email is required")]
        [EmailAddress(ErrorMessage = "Enter a valid email")]
        private string email;

        [ObservableProperty]
        [Required(ErrorMessage = "Password is required")]
        private string password;

        [ObservableProperty] private bool isEmailError;

        [ObservableProperty] private bool isPasswordError;

        public LoginViewModel(ISessionService sessionService, IConnectivity connectivity, IDispatcher dispatcher) : base(
            dispatcher)
        {
            _sessionService = sessionService;
            _connectivity = connectivity;
            _dispatcher = dispatcher;
        }

        public IObservable<Unit> HandleLogin()
        {
            IsEmailError = string.IsNullOrWhiteSpace(Email);
            // Both flags are set before the test so the view marks each empty field at once.
            IsPasswordError = string.IsNullOrWhiteSpace(Password);

            if (IsEmailError || IsPasswordError) return Observable.Empty<Unit>();

            MessagingCenter.Instance.Send(this, "HideBottomSheet");

            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                var login = RestClient
                    .Login(new LoginDto
                    {
                        Email = Email,
                        Password = Password
                    })
                    .Select(loginToken => _sessionService.SetSession(new SessionData(loginToken)))
                    .Switch()
                    .Do(_ =>
                    {
                        // Runs after SetSession emits, so _sessionService.Data is expected to hold
                        // the new user's info when the name is written to Preferences; the inputs
                        // are cleared only on success.
                        AppState.IsLoggedIn = true;

                        Email = string.Empty;
                        Password = string.Empty;

                        Preferences.Set(KeyStrings.username_key, _sessionService.Data!.UserInfo.Name);
                    });

                return login
                    .Do(_ => DataRepoHelper.ClearCache())
                    .Finally(() => MessagingCenter.Instance.Send(this, MessageStrings.SYNC_AND_CACHE))
                    .CatchAlert();
            }

            // Offline: IsBusy is reset only after the alert is dismissed.
            _dispatcher.Dispatch(async () =>
            {
                await Application.Current.MainPage.DisplayAlert("Login",
                    "You are offline. Connect to the Internet and Try Again!", "Ok");
                IsBusy = false;
            });

            return Observable.Empty<Unit>();
        }
    }
}

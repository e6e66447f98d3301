using TORLERO.Core.Contracts;
using TORLERO.Core.Exceptions;
using MyDay.Services.Models;
using MyDay.Views.User;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Unit = System.Reactive.Unit;
using Microsoft.Maui.ApplicationModel;

namespace MyDay.Services;

public class InteractionHelper : IInteractionHelper
{
    public InteractionHelper() { }

    public string GetAlertMessage(Exception ex)
    {
        return ex.Message;
    }

    public string GetRetryTitle(Exception exception)
    {
        if (exception is ServerConnectionException)
            return "Connection Issue";
        else
            return "Error";
    }

    public string GetRetryMessage(Exception ex)
    {
        return ex.Message;
    }

    public IObservable<Unit> PromptConfirm(string message, string title = "Confirm", string acceptButton = "Yes", string rejectButton = "No")
    {
        return Observable.Create<Unit>(async (observer) =>
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var confirmed = await Application.Current.MainPage.DisplayAlert(title, message, acceptButton, rejectButton);

                if (confirmed)
                    observer.OnNext(System.Reactive.Unit.Default);

                observer.OnCompleted();
            });

            return Disposable.Empty;
        });
    }

    public IObservable<Unit> PromptLogin()
    {
        return Observable.Create<Unit>(async (obs) =>
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                SafeAlert("Login Required");
                Application.Current.MainPage = new WelcomePage();
            });

            obs.OnCompleted();

            return Disposable.Empty;
        });
    }

    public IObservable<Unit> OpenLoginPopup()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
        });

        return Observable.Empty<Unit>();
    }

    public void SafeAlert(string msg, string title = "Error")
    {
        Console.WriteLine(msg);

        MainThread.BeginInvokeOnMainThread(() =>
        {
            Application.Current.MainPage.DisplayAlert(title, msg, "Ok");
        });
    }

    public IObservable<Unit> ShowAlert(string msg, string title = "Alert", string okButton = "Ok")
    {
        return Observable.Create<Unit>(observer =>
        {
            MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(title, msg, okButton);

                observer.OnNext(System.Reactive.Unit.Default);
                observer.OnCompleted();
            });

            return Disposable.Empty;
        });
    }

    public IObservable<Unit> ShowShouldRetry(string message, bool cancelable, string title = "Alert")
    {
        if (cancelable)
            return PromptConfirm(message, title, "Retry", "Cancel");
        else
            return ShowAlert(message, title, "Retry");
    }
}

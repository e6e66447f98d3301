/*
 * Implements the app's user-facing dialogs, pickers and launchers, moving each UI call onto the
 * main thread. Methods built with Observable.Create or FromAsync show their dialog only when
 * subscribed, while SafeAlert, ShowOptionsPicker and OpenLoginPopup act as soon as they are
 * called. Retry prompts reuse PromptConfirm or ShowAlert, and showing a photo or video both go
 * through OpenMedia.
 */
using TORLERO.Core.Contracts;
using TORLERO.Core.Exceptions;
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
        // Only ServerConnectionException gets its own title; every other exception shares the
        // generic one.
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

                // Declining completes without emitting, so code chained after this sequence runs
                // only when the user accepts.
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
                // SafeAlert only queues its dialog, and the queued call reads MainPage when it
                // runs, so the alert appears over the new WelcomePage set just below.
                SafeAlert("Login Required");
                Application.Current.MainPage = new NavigationPage(new WelcomePage());
            });

            // Completes without emitting a value, so subscribers see only completion.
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
        // The message is also written to the console. The dialog is not awaited, so the method
        // returns before the user dismisses it.
        Console.WriteLine(msg);

        MainThread.BeginInvokeOnMainThread(() =>
        {
            Application.Current.MainPage.DisplayAlert(title, msg, "Ok");
        });
    }

    public IObservable<Unit> ShowAlert(string msg, string title = "Alert", string okButton = "Ok")
    {
        return Observable.Create<Unit>(async observer =>
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(title, msg, okButton);

                // Emits only after the user dismisses the dialog, so a follow-up action waits for
                // acknowledgement.
                observer.OnNext(System.Reactive.Unit.Default);
                observer.OnCompleted();
            });

            return Disposable.Empty;
        });
    }

    public IObservable<Unit> ShowShouldRetry(string message, bool cancelable, string title = "Alert")
    {
        // When cancelable, a Retry/Cancel prompt emits only on Retry; otherwise the single Retry
        // button always emits once it is dismissed.
        if (cancelable)
            return PromptConfirm(message, title, "Retry", "Cancel");
        else
            return ShowAlert(message, title, "Retry");
    }

    public void ShowOptionsPicker(Dictionary<string, Action> actions, string title, Action onCancel)
    {
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // Cancelling returns "Cancel" and dismissing returns null; neither matches an action
            // unless a key is literally "Cancel", so both fall through to onCancel.
            var choice = await Application.Current.MainPage.DisplayActionSheet(title, "Cancel", null, actions.Keys.ToArray());

            if (choice != null && actions.TryGetValue(choice, out var action))
                action();
            else
                onCancel?.Invoke();
        });
    }

    public void MakePhoneCall(string number)
    {
        PhoneDialer.Default.Open(number);
    }

    public IObservable<string> PickPhoto(int? desiredWidth = 1800, int? desiredHeight = 1800)
    {
        // Picking is capped at 1800 by 1800 by default. If the user cancels, the picker returns
        // null, which the filter drops, so the sequence completes empty.
        return Observable.FromAsync(() => MainThread.InvokeOnMainThreadAsync(() => MediaPicker.Default.PickPhotoAsync(new MediaPickerOptions
            {
                MaximumWidth = desiredWidth,
                MaximumHeight = desiredHeight
            })))
            .Where(file => file != null)
            .Select(file => file.FullPath);
    }

    public IObservable<string> PickVideo()
    {
        return Observable.FromAsync(() => MainThread.InvokeOnMainThreadAsync(() => MediaPicker.Default.PickVideoAsync()))
            .Where(file => file != null)
            .Select(file => file.FullPath);
    }

    public IObservable<Unit> ShowPhoto(string localPath, string? url = null)
    {
        return OpenMedia(localPath, url);
    }

    public IObservable<Unit> ShowVideo(string local, string? url = null)
    {
        return OpenMedia(local, url);
    }

    // Opens the local file in the system viewer, or the web address when the file is not on the device.
    IObservable<Unit> OpenMedia(string localPath, string? url)
    {
        return Observable.FromAsync(async () =>
        {
            // A local file that exists takes priority over the web address. If there is neither,
            // the sequence completes without opening anything.
            if (!string.IsNullOrEmpty(localPath) && File.Exists(localPath))
                await Launcher.Default.OpenAsync(new OpenFileRequest { File = new ReadOnlyFile(localPath) });
            else if (!string.IsNullOrEmpty(url))
                await Launcher.Default.OpenAsync(url);
        });
    }
}

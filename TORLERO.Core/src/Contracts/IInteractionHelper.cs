/*
 * User-interaction contract covering alerts, confirmations, retry prompts, login prompts, option
 * pickers, phone calls, and picking or viewing photos and videos. Most calls return observables
 * that signal when the user responds. The message and title helpers turn exceptions into display
 * text for those prompts.
 */
using System;
using System.Collections.Generic;
using System.Reactive;

namespace TORLERO.Core.Contracts;

public interface IInteractionHelper
{
    IObservable<Unit> PromptConfirm(string message, string title = "Confirm", string acceptButton = "Yes", string rejectButton = "No");
    
    void SafeAlert(string msg, string title = "Error");
    void ShowOptionsPicker(Dictionary<string, Action> actions, string title, Action onCancel);
    void MakePhoneCall(string number);
    
    IObservable<Unit> ShowShouldRetry(string message, bool cancelable, string title = "Alert");
    IObservable<Unit> ShowAlert(string msg, string title = "Alert", string okButton = "Ok");
    
    IObservable<Unit> PromptLogin();
    IObservable<Unit> OpenLoginPopup();
    string GetRetryMessage(Exception ex);
    string GetAlertMessage(Exception ex);
    string GetRetryTitle(Exception exception);

    /// <summary>
    /// Width and height default to 1800 and may be passed as null.
    /// </summary>
    IObservable<string> PickPhoto(int? desiredWidth = 1800, int? desiredHeight=1800);
    IObservable<string> PickVideo();

    IObservable<Unit> ShowPhoto(string localPath, string? url = null);
    IObservable<Unit> ShowVideo(string local, string? url = null);
}

/*
 * Base view model that gives pages a title, busy and completed flags, the app version, a formatted
 * current date, and commands that open the terms and privacy pages in the browser. Service
 * properties resolve from the CoreApp container on every access instead of being held. An hourly
 * dispatcher timer resets CurrentDate so that bound date text refreshes with change notification.
 */
using TORLERO.Core.Contracts;
using TORLERO.Core.Rest;
using TORLERO.Core.Startup;
using Microsoft.Maui.Dispatching;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MyDay.Services.Contracts;
using System.Reactive;
using System.Reactive.Linq;
using Newtonsoft.Json;

namespace MyDay.ViewModels.Base;

public partial class ViewModelBase : ObservableValidator
{
    #region Constructor

    public ViewModelBase(IDispatcher dispatcher)
    {

        // Returning true keeps the timer repeating every hour. Setting CurrentDate raises
        // property-changed, so bindings pick up a new day.
        dispatcher.StartTimer(TimeSpan.FromHours(1), () =>
        {
            CurrentDate = getCurrentDate();
            return true;
        });

        OpenTermsCommand = new AsyncRelayCommand(OpenTerms);
        OpenPrivacyCommand = new AsyncRelayCommand(OpenPrivacy);
    }

    #endregion

    #region Props

    [ObservableProperty] string title;
    [ObservableProperty] bool isBusy;
    [ObservableProperty] bool isBusyText;
    [ObservableProperty] bool completed;

    string currentDate;
    public string CurrentDate
    {
        // Each read recomputes and stores the date, so a read is current even between timer ticks,
        // but only the setter notifies bindings.
        get => currentDate = getCurrentDate();
        set => SetProperty(ref currentDate, value);
    }

    [ObservableProperty] string currentVersion = Microsoft.Maui.ApplicationModel.AppInfo.Current.VersionString;

    /// <summary>
    /// Each access asks the container again, so the instance returned depends on how the service is
    /// registered.
    /// </summary>
    public IInteractionHelper InteractionHelper => CoreApp.Instance.GetService<IInteractionHelper>();
    public IAppState AppState => CoreApp.Instance.GetService<IAppState>();
    public ErrorHandledRestClient RestClient => CoreApp.Instance.GetService<ErrorHandledRestClient>();

    public IAsyncRelayCommand OpenTermsCommand { get; private set; }
    public IAsyncRelayCommand OpenPrivacyCommand { get; private set; }

    #endregion
    #region Methods

    private async Task OpenTerms()
    {
        await Microsoft.Maui.ApplicationModel.Browser.OpenAsync("https://planner-site.example/termsofuse.html", Microsoft.Maui.ApplicationModel.BrowserLaunchMode.SystemPreferred);
    }

    private async Task OpenPrivacy()
    {
        await Microsoft.Maui.ApplicationModel.Browser.OpenAsync("https://planner-site.example/privacy.html", Microsoft.Maui.ApplicationModel.BrowserLaunchMode.SystemPreferred);
    }

    private string getCurrentDate()
    {
        // On day 22 of a month this gives "22nd, " followed by the full month name and four-digit
        // year in the current culture.
        var dayOrdinal = AddOrdinal(DateTime.Now.Day);
        var monthYear = DateTime.Now.ToString("MMMM yyyy");

        return $"{dayOrdinal}, {monthYear}";
    }

    private string AddOrdinal(int num)
    {
        // Zero and negative numbers are returned without a suffix.
        if (num <= 0) return num.ToString();

        // 11, 12 and 13 take "th" before the last-digit rule applies, so 11 becomes "11th" and not
        // "11st", and 112 becomes "112th".
        switch (num % 100)
        {
            case 11:
            case 12:
            case 13:
                return num + "th";
        }

        // The last digit picks the suffix: 21 gives "21st", 22 gives "22nd", 23 gives "23rd" and
        // 24 gives "24th".
        switch (num % 10)
        {
            case 1:
                return num + "st";
            case 2:
                return num + "nd";
            case 3:
                return num + "rd";
            default:
                return num + "th";
        }
    }

    #endregion
}

using MyDay.Controls;
using MyDay.Host;
using MyDay.Tests.Api;

namespace MyDay.Tests.App;

/// <summary>Drives the app as its user does, through the host stand-in, against the API stand-in.</summary>
public static class AppDriver
{
    /// <summary>Starts the app on an app-data folder (a fresh one unless given), pointed at the API stand-in.</summary>
    public static MyDayHost StartApp(this StandIn api, string? appData = null) => StartApp(api.BaseUrl, appData);

    /// <summary>Starts the app on an app-data folder (a fresh one unless given), pointed at the API on baseUrl.</summary>
    public static MyDayHost StartApp(string baseUrl, string? appData = null)
    {
        Environment.SetEnvironmentVariable("MYDAY_Api__BaseUrl", baseUrl);
        return MyDayHost.Start(appData ?? Directory.CreateTempSubdirectory("myday-").FullName);
    }

    /// <summary>The first visible element of type T on the shown page that matches, waited for.</summary>
    public static async Task<T> Find<T>(this MyDayHost host, Func<T, bool>? match = null) where T : class
    {
        T? found = null;
        await host.WaitUntilAsync(() =>
            (found = MyDayHost.VisibleTree(host.ShownPage).OfType<T>().FirstOrDefault(e => match == null || match(e))) != null);
        return found!;
    }

    /// <summary>Taps the visible button or label that shows the text.</summary>
    public static async Task Tap(this MyDayHost host, string text) =>
        await host.TapAsync(await host.Find<View>(v => v is Button b && b.Text == text || v is Label l && l.Text == text));

    /// <summary>Taps the n-th visible ContinueButton (the sheets' arrow buttons).</summary>
    public static async Task TapContinue(this MyDayHost host, int index = 0)
    {
        var buttons = await host.RunAsync(() => MyDayHost.VisibleTree(host.ShownPage).OfType<ContinueButton>().ToList());
        await host.TapAsync(await host.RunAsync(() => MyDayHost.VisibleTree(buttons[index]).OfType<Button>().First()));
    }

    /// <summary>Types into the visible entries of the shown page, in their order.</summary>
    public static async Task Type(this MyDayHost host, params string[] texts)
    {
        await host.Find<Entry>();
        await host.RunAsync(() =>
        {
            var entries = MyDayHost.VisibleTree(host.ShownPage).OfType<Entry>().ToList();
            for (var i = 0; i < texts.Length; i++)
                entries[i].Text = texts[i];
        });
    }

    /// <summary>Signs up from the welcome page: email step, then name and password.</summary>
    public static async Task SignUp(this MyDayHost host, string name, string email, string password)
    {
        await host.Tap("Continue with Email");
        await host.Type(email);
        await host.TapContinue();
        await host.Type(name, password);
        await host.TapContinue();
    }

    /// <summary>Signs in from the welcome page's sign-in sheet.</summary>
    public static async Task SignIn(this MyDayHost host, string email, string password)
    {
        await host.Tap("Sign In");
        await host.Type(email, password);
        await host.TapContinue();
    }

    public static string NewEmail() => $"user{Guid.NewGuid():N}@example.com";
}

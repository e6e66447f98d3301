using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using MyDay.Host;
using TORLERO.Core.Contracts;
using TORLERO.Core.DTO.Request;
using TORLERO.Core.DTO.Response;
using TORLERO.Core.Extensions;
using TORLERO.Core.Models;
using TORLERO.Core.Rest;
using TORLERO.Core.Startup;

// CoreApp is one static instance: the tests that build it must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyDay.Tests.Api;

/// <summary>The API stand-in as a child process on a free loopback port; its console lines are kept.</summary>
public class StandIn : IDisposable
{
    private readonly Process _process;
    private readonly List<string> _lines = new();

    public string BaseUrl { get; }

    public StandIn() : this(3600) { }

    protected StandIn(int accessTokenLifetimeSeconds)
    {
        var start = new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, "MyDay.Api.dll"),
            "--urls", "http://127.0.0.1:0", $"--AccessTokenLifetimeSeconds={accessTokenLifetimeSeconds}"])
        {
            RedirectStandardOutput = true,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        _process = Process.Start(start)!;
        _process.OutputDataReceived += (_, e) => { if (e.Data != null) lock (_lines) _lines.Add(e.Data); };
        _process.BeginOutputReadLine();
        var listening = WaitFor("Now listening on: ");
        BaseUrl = listening[listening.IndexOf("http")..].Trim() + "/";
    }

    public int Mark()
    {
        lock (_lines) return _lines.Count;
    }

    public List<string> LinesSince(int mark)
    {
        lock (_lines) return _lines.Skip(mark).ToList();
    }

    /// <summary>The first line from <paramref name="mark"/> on that holds <paramref name="text"/>, waited for.</summary>
    public string WaitFor(string text, int mark = 0)
    {
        for (var watch = Stopwatch.StartNew(); watch.Elapsed < TimeSpan.FromSeconds(30); Thread.Sleep(20))
        {
            if (LinesSince(mark).FirstOrDefault(l => l.Contains(text)) is { } line) return line;
        }
        throw new TimeoutException($"The stand-in wrote no \"{text}\":\n" + string.Join("\n", LinesSince(0)));
    }

    public void Dispose()
    {
        _process.Kill(entireProcessTree: true);
        _process.WaitForExit();
        _process.Dispose();
    }
}

public class ShortLivedStandIn() : StandIn(accessTokenLifetimeSeconds: 1);

[CollectionDefinition(nameof(StandIn))]
public class StandInCollection : ICollectionFixture<StandIn>;

/// <summary>The app's client core as the app builds it (CoreApp, started by the host stand-in).</summary>
public static class AppClient
{
    public const string Password = "Secret1!";

    public static ErrorHandledRestClient Rest => CoreApp.Instance.GetService<ErrorHandledRestClient>();
    public static ObservableRestClient Client => (ObservableRestClient)CoreApp.Instance.GetService<IRestClient>();
    public static ISessionService Session => CoreApp.Instance.GetService<ISessionService>();

    public static async Task<LoginTokenResponse> SignUp(string email) =>
        await SignedIn(Rest.SignupAndLogin(new SignupDto { Name = "Test User", Email = email, Password = Password, ConfirmPassword = Password }));

    public static async Task<LoginTokenResponse> Login(string email, string password) =>
        await SignedIn(Rest.Login(new LoginDto { Email = email, Password = password }));

    private static async Task<LoginTokenResponse> SignedIn(IObservable<LoginTokenResponse> call)
    {
        var token = await call;
        await Session.SetSession(new SessionData(token));
        return token;
    }

    /// <summary>A call the app answers with an alert: the alert's message; the call ends with no value once it is answered.</summary>
    public static async Task<string?> Refused<T>(this MyDayHost host, IObservable<T> call)
    {
        var open = host.Alerts.Count;
        var values = call.ToList().ToTask();
        await host.WaitUntilAsync(() => host.Alerts.Count > open);
        host.Alerts[open].Answer(true);
        Assert.Empty(await values);
        return host.Alerts[open].Message;
    }
}

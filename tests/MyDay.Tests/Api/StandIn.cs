using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Linq;
using Api.DTO.Requests;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TORLERO.Core.Contracts;
using TORLERO.Core.DTO.Request;
using TORLERO.Core.DTO.Response;
using TORLERO.Core.Extensions;
using TORLERO.Core.Models;
using TORLERO.Core.Rest;
using TORLERO.Core.Services;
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

/// <summary>The client side built as the app builds it: CoreApp with the services the app registers.</summary>
public sealed class TestApp
{
    public const string Password = "Secret1!";

    public ErrorHandledRestClient Rest { get; }
    public ObservableRestClient Client { get; }
    public ISessionService Session { get; }
    public TestInteraction Interaction { get; } = new();

    public TestApp(StandIn standIn)
    {
        CoreApp.Build(new TestStartup(standIn.BaseUrl, Interaction), new ClientInfoDto { DeviceName = "tests" }, "Test");
        Rest = CoreApp.Instance.GetService<ErrorHandledRestClient>();
        Client = (ObservableRestClient)CoreApp.Instance.GetService<IRestClient>();
        Session = CoreApp.Instance.GetService<ISessionService>();
    }

    public static string NewEmail() => $"user{Guid.NewGuid():N}@example.com";

    public async Task<LoginTokenResponse> SignUp(string email)
    {
        var token = await Rest.SignupAndLogin(new SignupDto { Name = "Test User", Email = email, Password = Password, ConfirmPassword = Password });
        await Session.SetSession(new SessionData(token));
        return token;
    }

    /// <summary>Null when the stand-in refused (the app was shown an alert).</summary>
    public async Task<LoginTokenResponse?> Login(string email, string password)
    {
        var token = await Rest.Login(new LoginDto { Email = email, Password = password }).FirstOrDefaultAsync();
        if (token != null) await Session.SetSession(new SessionData(token));
        return token;
    }

    private sealed class TestStartup(string baseUrl, TestInteraction interaction) : StartupCore
    {
        public override IConfiguration BuildConfiguration(string buildEnvironment) => new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?> { ["Api:BaseUrl"] = baseUrl }).Build();

        public override void ConfigureServices(IServiceCollection services)
        {
            base.ConfigureServices(services);
            services.AddSingleton<IInteractionHelper>(interaction);
            services.AddSingleton<IHostService, ReachableHost>();
            services.AddSingleton<IFastCacheService, MemoryFastCache>();
            services.AddSingleton<ICacheManager, MemoryCacheManager>();
        }
    }

    private sealed class ReachableHost : IHostService
    {
        public bool IsHostReachable(string host) => true;
    }

    private sealed class MemoryCacheManager(IFastCacheService store, IEncryptionService encryption)
        : FastCacheService(store, encryption), ICacheManager;

    private sealed class MemoryFastCache : IFastCacheService
    {
        private readonly ConcurrentDictionary<string, object> _values = new();
        private T Get<T>(string key, T fallback) => _values.TryGetValue(key, out var value) ? (T)value : fallback;
        public bool GetBoolean(string key, bool defult) => Get(key, defult);
        public int GetInt(string key, int defult) => Get(key, defult);
        public float GetFloat(string key, float defult) => Get(key, defult);
        public string GetString(string key, string defult) => Get(key, defult);
        public T GetObject<T>(string key) => Get(key, default(T)!);
        public void PutBoolean(string key, bool value) => _values[key] = value;
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutFloat(string key, float value) => _values[key] = value;
        public void PutString(string key, string value) => _values[key] = value;
        public void PutObject<T>(string key, T value) where T : class => _values[key] = value;
        public void Remove(string key) => _values.TryRemove(key, out _);
    }
}

/// <summary>Records what the app would show; a login prompt is left unanswered and a retry is declined.</summary>
public sealed class TestInteraction : IInteractionHelper
{
    public List<string> Shown { get; } = new();

    private IObservable<Unit> Show(string what, IObservable<Unit> answer)
    {
        lock (Shown) Shown.Add(what);
        return answer;
    }

    public IObservable<Unit> ShowAlert(string msg, string title = "Alert", string okButton = "Ok") => Show("alert: " + msg, Observable.Return(Unit.Default));
    public IObservable<Unit> PromptLogin() => Show("login", Observable.Empty<Unit>());
    public IObservable<Unit> ShowShouldRetry(string message, bool cancelable, string title = "Alert") =>
        Show("retry: " + message, Observable.Throw<Unit>(new InvalidProgramException(message)));
    public string GetRetryMessage(Exception ex) => ex.Message;
    public string GetAlertMessage(Exception ex) => ex.Message;
    public string GetRetryTitle(Exception exception) => "Error";
    public IObservable<Unit> PromptConfirm(string message, string title = "Confirm", string acceptButton = "Yes", string rejectButton = "No") => throw new NotSupportedException();
    public void SafeAlert(string msg, string title = "Error") => throw new NotSupportedException();
    public void ShowOptionsPicker(Dictionary<string, Action> actions, string title, Action onCancel) => throw new NotSupportedException();
    public void MakePhoneCall(string number) => throw new NotSupportedException();
    public IObservable<Unit> OpenLoginPopup() => throw new NotSupportedException();
    public IObservable<string> PickPhoto(int? desiredWidth = 1800, int? desiredHeight = 1800) => throw new NotSupportedException();
    public IObservable<string> PickVideo() => throw new NotSupportedException();
    public IObservable<Unit> ShowPhoto(string localPath, string? url = null) => throw new NotSupportedException();
    public IObservable<Unit> ShowVideo(string local, string? url = null) => throw new NotSupportedException();
}

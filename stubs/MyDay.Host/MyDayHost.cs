// Host stand-in: starts the app as a phone's MAUI host does, headless on this machine. It installs the Essentials
// implementations and the main-thread dispatcher, calls MauiProgram.CreateMauiApp(), creates the App and its window
// and fires the window's lifecycle; what MAUI's own views then do is left to MAUI.
//
// One app runs in a process at a time: Start waits until the previous host is disposed. Between starts the host
// replaces the Essentials implementations (Preferences of the new app-data folder, Connectivity online again, ...),
// drops the previous app's MessagingCenter subscribers (on a phone they end with its process) and each App rebuilds
// CoreApp.Instance. What outlives a start is the app's own static state: SQLiteDb.LocalDb keeps
// its first connection, i.e. the database in the first start's app-data folder, for the whole process; a test that
// needs the local data of a fresh install calls SQLiteDb.LocalDb.ResetOfflineCacheData() before its steps.
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace MyDay.Host;

public sealed class MyDayHost : IDisposable
{
    static readonly SemaphoreSlim OneAppAtATime = new(1, 1);
    static readonly HostDispatcher MainThreadDispatcher = new();
    HostPlatform platform = null!;
    bool disposed;

    MyDayHost(string appDataFolder, HostConnectivity connectivity, HostBrowser browser)
    {
        AppDataFolder = appDataFolder;
        Connectivity = connectivity;
        Browser = browser;
    }

    public string AppDataFolder { get; }

    HostConnectivity Connectivity { get; }

    public HostBrowser Browser { get; }

    public HostDispatcher Dispatcher => MainThreadDispatcher;

    MauiApp MauiApp { get; set; } = null!;

    // The alerts the app asked to show, in order; each stays open until answered.
    public IReadOnlyList<HostAlert> Alerts
    {
        get
        {
            lock (platform.Alerts)
                return platform.Alerts.ToList();
        }
    }

    public App App { get; private set; } = null!;

    public Window Window { get; private set; } = null!;

    // The connectivity switch: true (the default) is online.
    public bool Online
    {
        get => Connectivity.Online;
        set => Run(() => Connectivity.Online = value);
    }

    // The page the user sees: the top of the main page's modal stack, else the top of its navigation stack.
    public Page ShownPage => Run(() =>
    {
        var mainPage = Window.Page!;
        var top = mainPage.Navigation.ModalStack.LastOrDefault() ?? mainPage;
        return top is NavigationPage navigationPage ? navigationPage.CurrentPage : top;
    });

    public static MyDayHost Start(string appDataFolder)
    {
        OneAppAtATime.Wait();
        try
        {
            Directory.CreateDirectory(appDataFolder);
            var host = new MyDayHost(Path.GetFullPath(appDataFolder), new HostConnectivity(), new HostBrowser());
            host.Install();
            host.RunAsync(host.StartApp).GetAwaiter().GetResult();
            return host;
        }
        catch
        {
            OneAppAtATime.Release();
            throw;
        }
    }

    void Install()
    {
        DispatcherProvider.SetCurrent(MainThreadDispatcher);
        SetInternal(typeof(MainThread), "SetCustomImplementation",
            new Func<bool>(() => !MainThreadDispatcher.IsDispatchRequired), new Action<Action>(action => MainThreadDispatcher.Dispatch(action)));
        SetInternal(typeof(Preferences), "SetDefault", new HostPreferences(AppDataFolder));
        SetInternal(typeof(Microsoft.Maui.Networking.Connectivity), "SetCurrent", Connectivity);
        SetInternal(typeof(FileSystem), "SetCurrent", new HostFileSystem(AppDataFolder));
        SetInternal(typeof(DeviceInfo), "SetCurrent", new HostDeviceInfo());
        SetInternal(typeof(AppInfo), "SetCurrent", new HostAppInfo());
        SetInternal(typeof(Microsoft.Maui.ApplicationModel.Browser), "SetDefault", Browser);
        var subscriptions = (System.Collections.IList)typeof(MessagingCenter).GetField("subscriptions", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(MessagingCenter.Instance)!;
        lock (subscriptions)
            subscriptions.Clear();
#pragma warning disable CS0612 // obsolete in MAUI, still what its named font sizes ask for
        DependencyService.RegisterSingleton<Microsoft.Maui.Controls.Internals.IFontNamedSizeService>(new HostFontNamedSizeService());
#pragma warning restore CS0612
    }

    // Essentials' setters are internal: a platform sets them from inside MAUI.
    static void SetInternal(Type type, string method, params object[] arguments) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, arguments);

    // What a phone's host does on the main thread: build the MauiApp, resolve the Application, create its window
    // and send the window's lifecycle (Created starts the app, Activated makes its page appear).
    void StartApp()
    {
        MauiApp = MyDay.MauiProgram.CreateMauiApp();
        platform = new HostPlatform(MauiApp.Services, MainThreadDispatcher);
        App = (App)MauiApp.Services.GetRequiredService<IApplication>();
        platform.Attach(App);
        Window = (Window)((IApplication)App).CreateWindow(new ActivationState(platform.Context));
        platform.Attach(Window);
        ((IWindow)Window).Created();
        ((IWindow)Window).Activated();
    }

    // Runs code on the app's main thread and waits for it (and for the task it returns).
    public Task RunAsync(Action action) => MainThreadDispatcher.RunAsync(action);

    public Task<T> RunAsync<T>(Func<T> func)
    {
        T result = default!;
        return MainThreadDispatcher.RunAsync(() => result = func()).ContinueWith(t =>
        {
            t.GetAwaiter().GetResult();
            return result;
        });
    }

    public Task RunAsync(Func<Task> func) => RunAsync<Task>(func).Unwrap();

    public Task<T> RunAsync<T>(Func<Task<T>> func) => RunAsync<Task<T>>(func).Unwrap();

    T Run<T>(Func<T> func) => MainThreadDispatcher.IsDispatchRequired ? RunAsync(func).GetAwaiter().GetResult() : func();

    // Waits until a condition, checked on the main thread, holds; throws TimeoutException with the page shown.
    public async Task WaitUntilAsync(Func<bool> condition, TimeSpan? timeout = null)
    {
        var deadline = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(10));
        while (!await RunAsync(condition))
        {
            if (DateTime.UtcNow > deadline)
                throw new TimeoutException("Condition not met; shown: " + Describe(ShownPage));
            await Task.Delay(20);
        }
    }

    // The visible elements under a page or view, in tree order (what its user sees).
    public static IEnumerable<IVisualTreeElement> VisibleTree(IVisualTreeElement element)
    {
        if (element is VisualElement { IsVisible: false })
            yield break;
        yield return element;
        foreach (var child in element.GetVisualChildren())
            foreach (var descendant in VisibleTree(child))
                yield return descendant;
    }

    // The texts on a page as its user sees them: those of the visible Labels, Buttons and Entries, in tree order.
    public static IReadOnlyList<string> Texts(IVisualTreeElement element) =>
        VisibleTree(element).Select(e => e switch
            {
                Label label => label.FormattedText?.ToString() ?? label.Text,
                Button button => button.Text,
                Entry { IsPassword: true } entry => new string('•', entry.Text?.Length ?? 0),
                Entry entry => entry.Text,
                _ => null,
            })
            .Where(text => !string.IsNullOrEmpty(text))
            .ToList()!;

    // A tap as the platform delivers it: a button's click, else the view's tap gestures (their sender is internal).
    public Task TapAsync(View view) => RunAsync(() =>
    {
        if (view is IButton button)
        {
            button.Pressed();
            button.Released();
            button.Clicked();
            return;
        }
        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
            SendTapped.Invoke(tap, [view, null]);
    });

    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!;

    // A toolbar item's tap as the platform's toolbar delivers it.
    public Task TapAsync(MenuItem item) => RunAsync(((IMenuItemController)item).Activate);

    public string Describe(Page page) => Run(() =>
        page.GetType().FullName + Environment.NewLine + string.Concat(Texts(page).Select(t => "  " + t + Environment.NewLine)));

    // Closes the app as a phone does when its window goes: deactivated, stopped (App.OnSleep), destroyed.
    public void Dispose()
    {
        if (disposed)
            return;
        disposed = true;
        try
        {
            RunAsync(() =>
            {
                ((IWindow)Window).Deactivated();
                ((IWindow)Window).Stopped();
                ((IWindow)Window).Destroying();
            }).GetAwaiter().GetResult();
            MauiApp.Dispose();
        }
        finally
        {
            OneAppAtATime.Release();
        }
    }
}

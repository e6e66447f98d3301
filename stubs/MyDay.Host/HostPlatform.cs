// Host stand-in: the least of a platform that MAUI's cross-platform code waits for. A phone's platform gives the
// application, its window and each page shown a handler (with the MauiContext that finds services such as the
// animation manager), answers a NavigationPage's navigation requests once its stack is shown, ticks animations on the
// main thread and shows alerts. Here the handlers have no native view: a navigation request is finished at once, and
// an alert is printed and kept open in Alerts until something answers it (as a user would).
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace MyDay.Host;

// An alert the app asked to show, open until answered.
public sealed class HostAlert(AlertArguments arguments)
{
    public string? Title => arguments.Title;

    public string? Message => arguments.Message;

    public string? Accept => arguments.Accept;

    public string? Cancel => arguments.Cancel;

    public bool IsOpen => !arguments.Result.Task.IsCompleted;

    // Taps a button: true for Accept, false for Cancel.
    public void Answer(bool accept) => arguments.Result.TrySetResult(accept);

    public override string ToString() => $"{Title}: {Message} [{string.Join(" / ", new[] { Accept, Cancel }.Where(b => b is not null))}]";
}

sealed class HostPlatform
{
    const string DisplayAlertKey = "Microsoft.Maui.Controls.DisplayAlert";

    readonly IMauiContext context;

    public HostPlatform(IServiceProvider appServices, HostDispatcher dispatcher)
    {
        var services = new PlatformServices(appServices, new AnimationManager(new MainThreadTicker(dispatcher)));
        services.Add(DisplayAlertKey, new Func<Page, AlertArguments, Task<bool>>(ShowAlert));
        context = new MauiContext(services);
    }

    public IMauiContext Context => context;

    public List<HostAlert> Alerts { get; } = new();

    Task<bool> ShowAlert(Page page, AlertArguments arguments)
    {
        var alert = new HostAlert(arguments);
        lock (Alerts)
            Alerts.Add(alert);
        Console.WriteLine("Alert: " + alert);
        return arguments.Result.Task;
    }

    public void Attach(Application application) => Attach(application, new ElementOnlyHandler());

    // The window and every page it comes to show (its page, pushed and modal pages) get a handler.
    public void Attach(Window window)
    {
        Attach(window, new ElementOnlyHandler());
        window.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == Window.PageProperty.PropertyName && window.Page is not null)
                Attach(window.Page);
        };
        window.ModalPushed += (_, e) => Attach(e.Modal);
        if (window.Page is not null)
            Attach(window.Page);
    }

    void Attach(Page page)
    {
        if (page.Handler is null)
            Attach(page, new PageHandler(this));
    }

    void Attach(IElement element, IElementHandler handler)
    {
        handler.SetMauiContext(context);
        element.Handler = handler;
    }

    // A handler with no native element, for the application and its window.
    sealed class ElementOnlyHandler() : ElementHandler<IElement, object>(new PropertyMapper<IElement, ElementOnlyHandler>())
    {
        protected override object CreatePlatformElement() => new();
    }

    // A page's handler; for a NavigationPage it shows the requested stack at once and says so.
    sealed class PageHandler(HostPlatform platform) : ViewHandler<IView, object>(new PropertyMapper<IView, PageHandler>(), Commands)
    {
        static readonly CommandMapper<IView, PageHandler> Commands = new()
        {
            [nameof(IStackNavigation.RequestNavigation)] = (handler, view, request) =>
            {
                var navigation = (NavigationRequest)request!;
                foreach (var page in navigation.NavigationStack.OfType<Page>())
                    handler.Platform.Attach(page);
                ((IStackNavigation)view).NavigationFinished(navigation.NavigationStack);
            },
        };

        HostPlatform Platform { get; } = platform;

        protected override object CreatePlatformView() => new();
    }

    // Animation frames on the main thread, as a phone's UI thread runs them.
    sealed class MainThreadTicker(HostDispatcher dispatcher) : ITicker
    {
        IDispatcherTimer? timer;

        public bool IsRunning => timer is not null;

        public bool SystemEnabled => true;

        public int MaxFps { get; set; } = 60;

        public Action? Fire { get; set; }

        public void Start()
        {
            if (timer is not null)
                return;
            timer = dispatcher.CreateTimer();
            timer.Interval = TimeSpan.FromMilliseconds(1000.0 / MaxFps);
            timer.Tick += (_, _) => Fire?.Invoke();
            timer.Start();
        }

        public void Stop()
        {
            timer?.Stop();
            timer = null;
        }
    }

    // The app's services, with what the platform adds: the animation manager and the alert it shows.
    sealed class PlatformServices(IServiceProvider services, IAnimationManager animationManager) : IServiceProvider, IKeyedServiceProvider
    {
        readonly Dictionary<string, object> keyed = new();

        public void Add(string key, object service) => keyed[key] = service;

        public object? GetService(Type serviceType) =>
            serviceType == typeof(IAnimationManager) ? animationManager : services.GetService(serviceType);

        public object? GetKeyedService(Type serviceType, object? serviceKey) =>
            serviceKey is string key && keyed.TryGetValue(key, out var service) && serviceType.IsInstanceOfType(service)
                ? service
                : ((IKeyedServiceProvider)services).GetKeyedService(serviceType, serviceKey);

        public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service for {serviceType} keyed {serviceKey}.");
    }
}

using System.Reactive.Concurrency;
using CommunityToolkit.Maui;
using ReactiveUI;
using Syncfusion.Maui.Core.Hosting;

namespace MyDay;

/// <summary>
/// What the MAUI host calls to build the app.
/// </summary>
public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        // ReactiveUI's MAUI part is not served: its main-thread scheduler (ObserveOn before UI work) is set here, on the main thread.
        RxApp.MainThreadScheduler = new SynchronizationContextScheduler(SynchronizationContext.Current!);

        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .ConfigureSyncfusionCore();

        return builder.Build();
    }
}

using CommunityToolkit.Maui;
using Syncfusion.Maui.Core.Hosting;

namespace MyDay;

/// <summary>
/// What the MAUI host calls to build the app.
/// </summary>
public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .ConfigureSyncfusionCore();

        return builder.Build();
    }
}

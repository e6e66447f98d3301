// Stand-in for the Syncfusion.Maui.Core package (not served here): only the members MyDay calls.
using Microsoft.Maui.Hosting;

namespace Syncfusion.Maui.Core.Hosting;

public static class AppHostBuilderExtensions
{
    // SfTextInputLayout is built from stock MAUI views, so there is no handler to register.
    public static MauiAppBuilder ConfigureSyncfusionCore(this MauiAppBuilder builder) => builder;
}

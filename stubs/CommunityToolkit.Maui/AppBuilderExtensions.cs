// Stand-in for the CommunityToolkit.Maui package (not served here): only the members MyDay calls.
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    // The stand-in's behaviours and toast are built from stock MAUI views, so there is nothing to register.
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}

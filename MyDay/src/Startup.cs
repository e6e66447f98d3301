using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Plugin.Maui.Audio;

namespace MyDay;

/// <summary>
/// The app's start for CoreApp: the core's services, then those the app's view models and services take.
/// </summary>
public class Startup : StartupCore
{
    /// <summary>
    /// The embedded MyDay.appsettings.json, with environment variables prefixed MYDAY_ over it
    /// (MYDAY_Api__BaseUrl sets Api:BaseUrl), so a machine can point the app at its API without editing the file.
    /// </summary>
    public override IConfiguration BuildConfiguration(string buildEnvironment)
    {
        return new ConfigurationBuilder()
            .AddConfiguration(base.BuildConfiguration(buildEnvironment))
            .AddEnvironmentVariables("MYDAY_")
            .Build();
    }

    public override void ConfigureServices(IServiceCollection services)
    {
        base.ConfigureServices(services);

        services.AddDataRepos();
        services.AddSingleton<IFastCacheService, FastCacheService>();
        services.AddSingleton<ICacheManager, CacheManager>();
        services.AddSingleton<IHostService, HostService>();
        services.AddSingleton<IInteractionHelper, InteractionHelper>();
        services.AddSingleton<ISettingsService, SettingsService>();
        services.AddTransient(typeof(IRepository<>), typeof(Repository<>));
        services.AddSingleton(Connectivity.Current);
        // CoreApp is built in App's constructor, on the main thread: its dispatcher is the app's.
        services.AddSingleton(Dispatcher.GetForCurrentThread()!);
        services.AddSingleton(AudioManager.Current);
    }
}

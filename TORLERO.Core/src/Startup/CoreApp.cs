/*
 * Holds a single process-wide instance that builds the app's configuration and dependency
 * container through a StartupBase and forwards pause and resume signals to it. Instance stays null
 * until Build is called, and calling Build again replaces it with a new container.
 */
using TORLERO.Core.Startup;
using Api.DTO.Requests;
using Microsoft.Extensions.DependencyInjection;

namespace TORLERO.Core.Startup
{
    public class CoreApp
    {
        private static CoreApp _instance;
        public static CoreApp Instance => _instance;
        private readonly StartupBase appDelegate;
        private readonly ServiceProvider serviceProvider;

        public static void Build(StartupBase appDelegate, ClientInfoDto clientInfo, string buildEnvironment)
        {
            _instance = new CoreApp(appDelegate, clientInfo, buildEnvironment);
        }

        public ClientInfoDto CurrentClient { get; private set; }

        private CoreApp(StartupBase appDelegate, ClientInfoDto clientInfo, string buildEnvironment)
        {
            this.appDelegate = appDelegate;
            this.CurrentClient = clientInfo;

            // Configuration must be set before ConfigureServices runs, because the base
            // registration reads its "Api" section. Initialize comes last so that it can resolve
            // services.
            appDelegate.Configuration = appDelegate.BuildConfiguration(buildEnvironment);

            var services = new ServiceCollection();
            appDelegate.ConfigureServices(services);
            serviceProvider = services.BuildServiceProvider();

            appDelegate.Initialize(serviceProvider);
        }

        /// <summary>
        /// Throws if T is not registered.
        /// </summary>
        public T GetService<T>() => serviceProvider.GetRequiredService<T>();

        public void SignalAppPaused()
        {
            appDelegate.OnPause(serviceProvider);
        }

        public void SignalAppResumed()
        {
            appDelegate.OnResume(serviceProvider);
        }
    }
}

/*
 * Base class for the start-up hooks that CoreApp calls in order: BuildConfiguration,
 * ConfigureServices, Initialize, then OnPause and OnResume. By default it loads settings from an
 * embedded JSON resource and registers the REST client, session and encryption services. The
 * remaining hooks do nothing unless a subclass overrides them.
 */
using System;
using System.IO;
using System.Reflection;
using TORLERO.Core.Contracts;
using TORLERO.Core.DTO;
using TORLERO.Core.Extensions;
using TORLERO.Core.Models;
using TORLERO.Core.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace TORLERO.Core.Startup
{
    public abstract class StartupBase
    {
        public IConfiguration Configuration { get; set; }

        /// <summary>
        /// GetType() returns the runtime subclass, so the resource is looked up in the derived
        /// class's assembly. The stream is disposed when the method returns, after Build has read
        /// it.
        /// </summary>
        public virtual IConfiguration BuildConfiguration(string buildEnvironment)
        {
            using Stream stream = GetType().GetTypeInfo().Assembly.GetManifestResourceStream("MyDay.appsettings.json");
            IConfigurationBuilder builder = new ConfigurationBuilder()
                    .AddJsonStream(stream);

            return builder.Build();
        }

        public virtual void ConfigureServices(IServiceCollection services)
        {
            services.AddOptions();

            services.AddRestClient(Configuration.GetSection("Api"));
            services.AddSingleton<ISessionService, SessionService>();
            services.AddSingleton<IEncryptionService, EncryptionService>();
        }

        public virtual void Initialize(IServiceProvider serviceProvider) { }

        public virtual void OnResume(IServiceProvider serviceProvider)
        {
        }

        public virtual void OnPause(IServiceProvider serviceProvider)
        {
        }
    }
}

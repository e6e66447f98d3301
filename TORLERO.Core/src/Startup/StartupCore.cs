/*
 * Adds the app state, view models and transfer services to the base registrations.
 */
using System;
using TORLERO.Core.Contracts;
using TORLERO.Core.Extensions;
using TORLERO.Core.Services;
using Microsoft.Extensions.DependencyInjection;

namespace TORLERO.Core.Startup
{

    public class StartupCore : StartupBase
    {
        public override void ConfigureServices(IServiceCollection services)
        {
            base.ConfigureServices(services);

            services.AddSingleton<AppState>();
            // Resolving IAppState returns the same singleton as resolving AppState, so both share
            // one state object.
            services.AddSingleton<IAppState>(provider => provider.GetService<AppState>());

            services.AddViewModels();
            services.AddTransferServices();
        }

        public override void OnPause(IServiceProvider serviceProvider)
        {
            base.OnPause(serviceProvider);
        }
    }
}

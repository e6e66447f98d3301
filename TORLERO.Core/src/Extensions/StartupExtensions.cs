/*
 * Registers REST client services in the dependency injection container.
 */
using TORLERO.Core.Contracts;
using TORLERO.Core.Rest;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace TORLERO.Core.Extensions;

public static class StartupExtensions
{
    public static void AddViewModels(this IServiceCollection services)
    {
    }

    public static void AddTransferServices(this IServiceCollection services)
    {
    }


    public static void AddRestClient(this IServiceCollection services, IConfigurationSection config)
    {
        // Binds the section to RestClientOptions. One ObservableRestClient instance serves every
        // IRestClient request, while each ErrorHandledRestClient resolution creates a new object.
        services.Configure<RestClientOptions>(config);
        services.AddSingleton<IRestClient, ObservableRestClient>();
        services.AddTransient<ErrorHandledRestClient>();
    }
}

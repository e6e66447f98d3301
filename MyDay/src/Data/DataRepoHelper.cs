/*
 * Registers the data layer and the view models with the dependency-injection container, and
 * exposes a static way to clear the cache of the ITodoData instance that CoreApp resolves.
 */
using TORLERO.Core.Startup;
using Microsoft.Extensions.DependencyInjection;
using MyDay.Business;
using MyDay.Data.Contracts;
using MyDay.ViewModels;

namespace MyDay.Data
{
    public static class DataRepoHelper
    {
        public static void ClearCache()
        {
            CoreApp.Instance.GetService<ITodoData>().ClearCache();
        }

        public static void AddDataRepos(this IServiceCollection services)
        {
            services.AddSingleton<ITodoData, TodoData>();
            services.AddScoped<TodoManager>();
            services.AddTransient<IntroViewModel>();
            services.AddSingleton<TodosViewModel>();
            services.AddTransient<TasksViewModel>();
            services.AddTransient<SignupViewModel>();
            services.AddTransient<WelcomeViewModel>();
            services.AddTransient<LoginViewModel>();
            services.AddTransient<ForgotPasswordViewModel>();
        }
    }
}

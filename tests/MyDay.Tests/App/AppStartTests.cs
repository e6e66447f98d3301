using MyDay.Host;
using MyDay.Tests.Api;
using MyDay.Tests.Todos;

namespace MyDay.Tests.App;

/// <summary>Job 1: the app started through the host stand-in shows WelcomePage logged out, TodosPage logged in.</summary>
[Collection(nameof(StandIn))]
public class AppStartTests(StandIn api)
{
    [Fact]
    public async Task A_fresh_install_shows_the_welcome_page()
    {
        using var host = api.StartApp();

        var page = Assert.IsType<WelcomePage>(host.ShownPage);
        var texts = await host.RunAsync(() => MyDayHost.Texts(page));
        Assert.Equal(["Welcome to My Day", "Continue with Email", "Sign In"], texts.Take(3));
    }

    [Fact]
    public async Task A_stored_sign_in_shows_the_todos_page_on_the_next_start()
    {
        var (host, _) = await api.StartSignedUp();
        // The first host is disposed before the second one starts on the same AppDataFolder, so
        // the sign-in has to come from what was stored there.
        host.Dispose();

        using var restarted = api.StartApp(host.AppDataFolder);

        Assert.IsType<MyDay.Views.TodosPage>(restarted.ShownPage);
        await restarted.SyncCloud();
    }
}

using MyDay.Host;
using MyDay.Tests.Api;

namespace MyDay.Tests.App;

/// <summary>Job 1: the app started through the host stand-in shows WelcomePage logged out, TodosPage logged in.</summary>
[Collection(nameof(StandIn))]
public class AppStartTests(StandIn api)
{
    private readonly string _appData = Directory.CreateTempSubdirectory("myday-").FullName;

    private MyDayHost Start()
    {
        Environment.SetEnvironmentVariable("MYDAY_Api__BaseUrl", api.BaseUrl);
        return MyDayHost.Start(_appData);
    }

    [Fact]
    public async Task A_fresh_install_shows_the_welcome_page()
    {
        using var host = Start();

        var page = Assert.IsType<WelcomePage>(host.ShownPage);
        var texts = await host.RunAsync(() => MyDayHost.Texts(page));
        Assert.Equal(["Welcome to My Day", "Continue with Email", "Sign In"], texts.Take(3));
    }

    [Fact]
    public async Task A_stored_sign_in_shows_the_todos_page_on_the_next_start()
    {
        var mark = api.Mark();
        using (var host = Start())
        {
            await host.SignUp("Ann Lee", AppDriver.NewEmail(), "Secret1!");
            await host.WaitUntilAsync(() => api.LinesSince(mark).Count(l => l.StartsWith("GET todos")) == 2);
        }

        mark = api.Mark();
        using var restarted = Start();
        api.WaitFor("GET todos", mark);

        Assert.IsType<MyDay.Views.TodosPage>(restarted.ShownPage);
    }
}

using Api.DTO;
using MyDay.Services.Contracts;
using MyDay.Tests.Api;
using MyDay.Tests.App;
using MyDay.ViewModels;
using MyDay.Views;
using TORLERO.Core.Startup;
using static MyDay.Tests.Todos.TodoDriver;

namespace MyDay.Tests.Todos;

/// <summary>The rules the to-dos rest on: SyncAndCache's merge of local and API to-dos, the greeting's day times.</summary>
[Collection(nameof(StandIn))]
public class TodoSyncTests(StandIn api)
{
    [Fact]
    public async Task Sync_Cloud_merges_local_and_api_todos_by_each_rule()
    {
        var (host, email) = await api.StartSignedUp();
        using var _ = host;
        var user = await ApiUser.SignIn(api, email, Password);
        foreach (var title in new[] { "Newer on the API", "Newer here", "Deleted here" })
            await host.AddTodo(title);
        // UpdatedAt a minute ahead makes the API copy the newer one, so its rename must win the
        // merge.
        var newerOnApi = await user.Todo("Newer on the API");
        (newerOnApi.Title, newerOnApi.UpdatedAt) = ("Renamed on the API", DateTime.UtcNow.AddMinutes(1));
        await user.Put(newerOnApi);
        var onlyOnApi = new TodoDto
        {
            Id = Guid.NewGuid(), Title = "Only on the API",
            Subtodos = [new SubtodoDto { Id = Guid.NewGuid(), Title = "Step 1" }, new SubtodoDto { Id = Guid.NewGuid(), Title = "Step 2" }],
        };
        await user.Post(onlyOnApi);
        // While offline, a to-do is added, one is marked done and one is deleted; the sync below
        // must push all three changes.
        host.Online = false;
        await host.AddTodo("Made offline");
        await host.TapInRow("Newer here", "Mark as done ✔️");
        await host.TapInRow("Deleted here", "Delete 🗑️");
        host.Online = true;

        await host.SyncCloud();

        await Until(async () => (await LocalTodos()).All(t => !t.IsTaskOfflineCreated) && (await user.Todo("Newer here")).IsCompleted);
        Assert.Contains("Only on the API", await host.Titles());
        Assert.Equal(["Step 1", "Step 2"], (await LocalSteps()).Select(s => s.Title));
        Assert.Contains("Renamed on the API", await host.Titles());
        // The API ends with exactly these titles: the offline-made to-do is pushed, the offline
        // delete is applied and the API-only to-do is kept.
        Assert.Equal(["Made offline", "Newer here", "Only on the API", "Renamed on the API"], (await user.Todos()).Select(t => t.Title).Order());

        // Renames and completes the first step on the API only; the next sync must carry that step
        // change into the local table.
        onlyOnApi.Subtodos = [onlyOnApi.Subtodos.First() with { Title = "Step 1, renamed", IsCompleted = true }, .. onlyOnApi.Subtodos.Skip(1)];
        await user.Put(onlyOnApi);
        await host.SyncCloud();

        Assert.Equal([("Step 1, renamed", true), ("Step 2", false)], (await LocalSteps()).Select(s => (s.Title, s.IsCompleted)));
    }

    [Fact]
    public async Task A_sync_whose_session_was_ended_elsewhere_asks_to_sign_in_again()
    {
        var (host, email) = await api.StartSignedUp();
        using var _ = host;
        // Resetting the password elsewhere revokes the app's session, so the next sync is refused.
        await ApiUser.ResetPassword(api, email, "Renewed2@");

        await host.SyncCloud();

        await host.Shown<WelcomePage>();
        // The refused sync brings back the welcome page with a Login Required alert, and signing
        // in with the new password works again.
        Assert.Equal("Login Required", host.Alerts.Single().Message);
        await host.SignIn(email, "Renewed2@");
        await host.Shown<TodosPage>();
        await host.SyncCloud();
    }

    [Theory]
    [InlineData(1, "Good Morning", "morning.png")]
    [InlineData(2, "Good Afternoon", "noon.png")]
    [InlineData(3, "Good Evening", "evening.png")]
    [InlineData(4, "Sleep Well", "night.png")]
    public async Task The_greeting_and_icon_follow_the_day_time_boundaries(int boundariesPassed, string greeting, string icon)
    {
        using var host = api.StartApp();
        // Today's date marks this launch as not the day's first, so the greeting follows the time
        // of day.
        Preferences.Set("appLatestLaunchDate_key", DateTime.Today.ToShortDateString());
        var settings = CoreApp.Instance.GetService<ISettingsService>();
        var now = DateTime.Now;
        // Boundaries before boundariesPassed are set to today's midnight and the rest to 10, 20
        // and 30 s ahead; with 2, the morning and afternoon starts are at midnight, evening is
        // now+20 s and night is now+30 s, so it is afternoon: Good Afternoon, noon.png.
        DateTime Boundary(int i) => i < boundariesPassed ? now.Date : now.AddSeconds(10 * i);
        (settings.DaytimeMidnightBegin, settings.DaytimeAfternoonBegin, settings.DaytimeEveningBegin, settings.DaytimeNightBegin) =
            (Boundary(0), Boundary(1), Boundary(2), Boundary(3));

        // The view model is resolved and its greeting computed on the main thread.
        var vm = await host.RunAsync(() =>
        {
            var vm = CoreApp.Instance.GetService<TodosViewModel>();
            vm.GetGreetingText();
            return vm;
        });

        Assert.Equal((greeting, icon), (vm.GreetingText, vm.DayTimeIcon));
    }
}

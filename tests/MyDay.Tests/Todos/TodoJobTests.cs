using Api.DTO;
using MyDay.Controls;
using MyDay.Host;
using MyDay.Models;
using MyDay.Tests.Api;
using MyDay.Tests.App;
using MyDay.Views;
using TORLERO.Core.Contracts;
using TORLERO.Core.Startup;
using static MyDay.Tests.Todos.TodoDriver;

namespace MyDay.Tests.Todos;

/// <summary>Jobs 8 to 17: the to-dos on TodosPage and TodosDetailPage, against the API stand-in.</summary>
[Collection(nameof(StandIn))]
public class TodoJobTests(StandIn api)
{
    [Fact]
    public async Task Job08_a_start_with_a_stored_session_shows_the_api_todos_in_the_saved_order()
    {
        var (host, email) = await api.StartSignedUp();
        // The first app is disposed when this block ends, so the restart below is a second start
        // on the same data folder.
        using (host)
        {
            await host.AddTodo("Bananas");
            var vm = await host.Vm();
            // The sort is set on the main thread; title descending must survive the restart, as
            // the order check below shows.
            await host.RunAsync(() => (vm.SelectedSortType, vm.SelectedSortDirection) = (SortByEnum.Title, SortDirection.DESC));
        }
        var user = await ApiUser.SignIn(api, email, Password);
        await user.Post(new TodoDto { Id = Guid.NewGuid(), Title = "Apples" });
        await user.Post(new TodoDto { Id = Guid.NewGuid(), Title = "Cherries" });

        // Same AppDataFolder: the app starts from the stored session, with no sign-in step.
        using var restarted = api.StartApp(host.AppDataFolder);

        // Three rows before any tap: the start itself brings in the two to-dos posted over HTTP
        // while the app was closed.
        await restarted.WaitUntilAsync(() => TitlesOf(restarted.ShownPage).Count == 3);
        await restarted.SyncCloud();
        // Title descending gives Cherries, Bananas, Apples, so the to-do added in the app sits
        // among the API ones by title, not by where it was made.
        Assert.Equal(["Cherries", "Bananas", "Apples"], await restarted.Titles());
        Assert.Equal(3, (await LocalTodos()).Count);
    }

    [Fact]
    public async Task Job09_an_added_todo_is_kept_locally_and_on_the_api()
    {
        var (host, email) = await api.StartSignedUp();
        using var _ = host;
        // Marked before the tap, so WaitFor matches only the POST this add makes.
        var mark = api.Mark();

        await host.AddTodo("Buy milk");

        api.WaitFor("POST todos -> 200", mark);
        Assert.Equal(["Buy milk"], await host.Titles());
        // The single local copy is not flagged as created offline.
        Assert.False(Assert.Single(await LocalTodos()).IsTaskOfflineCreated);
        Assert.Equal(["Buy milk"], (await (await ApiUser.SignIn(api, email, Password)).Todos()).Select(t => t.Title));
    }

    [Fact]
    public async Task Job10_the_search_shows_the_todos_whose_title_holds_the_text()
    {
        var (host, _) = await api.StartSignedUp();
        using var __ = host;
        foreach (var title in new[] { "Buy milk", "Call Bob", "Milk the cow" })
            await host.AddTodo(title);
        var search = await host.Find<SearchBar>();

        // The search ignores case: "milk" finds both "Buy milk" and "Milk the cow", but not "Call
        // Bob".
        await host.RunAsync(() => search.Text = "milk");
        await host.WaitUntilAsync(() => TitlesOf(host.ShownPage).Count == 2);
        // Of the two matches, the later-added to-do is listed first.
        Assert.Equal(["Milk the cow", "Buy milk"], await host.Titles());

        // An empty search shows all three again.
        await host.RunAsync(() => search.Text = "");
        await host.WaitUntilAsync(() => TitlesOf(host.ShownPage).Count == 3);
    }

    [Fact]
    public async Task Job11_done_and_not_done_are_saved_and_counted()
    {
        var (host, email) = await api.StartSignedUp();
        using var _ = host;
        await host.AddTodo("Buy milk");
        await host.AddTodo("Call Bob");
        var vm = await host.Vm();
        var user = await ApiUser.SignIn(api, email, Password);
        // The header counts the to-dos not yet done, so two new ones give "2 open".
        await host.WaitUntilAsync(() => HeaderOf(host.ShownPage).SequenceEqual(["2 open"]));

        await host.TapInRow("Buy milk", "Mark as done ✔️");
        await host.WaitUntilAsync(() => HeaderOf(host.ShownPage).SequenceEqual(["1 open"]));
        Assert.True((await LocalTodos()).Single(t => t.Title == "Buy milk").IsCompleted);
        Assert.True((await user.Todo("Buy milk")).IsCompleted);
        // Plays the done sound directly on the main thread, outside any tap.
        await host.RunAsync(() => vm.PlayDing());

        // The same button text again: the row's button keeps its label and toggles done, so this
        // second tap undoes the first in the list, locally and on the API.
        await host.TapInRow("Buy milk", "Mark as done ✔️");
        await host.WaitUntilAsync(() => HeaderOf(host.ShownPage).SequenceEqual(["2 open"]));
        Assert.False((await LocalTodos()).Single(t => t.Title == "Buy milk").IsCompleted);
        Assert.False((await user.Todo("Buy milk")).IsCompleted);
    }

    [Fact]
    public async Task Job12_title_and_notes_edited_on_the_detail_page_are_saved()
    {
        var (host, email) = await api.StartSignedUp();
        using var _ = host;
        await host.AddTodo("Buy milk");
        var user = await ApiUser.SignIn(api, email, Password);

        await host.TapInRow("Buy milk", "Edit ✏️");
        await host.Shown<TodosDetailPage>();
        var title = await host.Find<CustomEditor>();
        await host.RunAsync(() => title.Text = "Buy oat milk");
        // Plus(1) opens the notes editor, which is then the last CustomEditor in the visible tree.
        await host.TapAsync(await host.Plus(1));
        await host.RunAsync(() => MyDayHost.VisibleTree(host.ShownPage).OfType<CustomEditor>().Last().Text = "2 litres");

        // Polled for up to 10 s, as each edit's save ends after its text is set; Single() also
        // checks that editing made no second to-do.
        await Until(async () => (await user.Todos()).Single() is { Title: "Buy oat milk", Notes: "2 litres" });
        await Until(async () => (await LocalTodos()).Single() is { Title: "Buy oat milk", Notes: "2 litres" });
    }

    [Fact]
    public async Task Job13_steps_are_added_ticked_and_deleted_locally_and_on_the_api()
    {
        var (host, email) = await api.StartSignedUp();
        using var _ = host;
        await host.AddTodo("Buy milk");
        await host.TapInRow("Buy milk", "Edit ✏️");
        await host.Shown<TodosDetailPage>();
        var user = await ApiUser.SignIn(api, email, Password);

        // Plus(0) opens the step input that AddStep types into.
        await host.TapAsync(await host.Plus(0));
        await host.AddStep("Find a shop");
        await host.AddStep("Pay");
        Assert.Equal(["Find a shop", "Pay"], (await LocalSteps()).Select(s => s.Title));
        Assert.Equal(["Find a shop", "Pay"], (await user.Todo("Buy milk")).Subtodos!.Select(s => s.Title));

        // The step's tick is the label with empty text in the built row; tapping it twice must
        // complete the step and then reopen it in both stores.
        await host.TapAsync(await host.StepPart<Label>(0, l => l.Text == ""));
        await Until(async () => (await LocalSteps())[0].IsCompleted && (await user.Todo("Buy milk")).Subtodos!.First().IsCompleted);

        await host.TapAsync(await host.StepPart<Label>(0, l => l.Text == ""));
        await Until(async () => !(await LocalSteps())[0].IsCompleted && !(await user.Todo("Buy milk")).Subtodos!.First().IsCompleted);

        // The second step's delete button is hidden in the page's XAML, so it is taken from a
        // built row by its gesture recognizer; deleting asks for confirmation first.
        await host.TapAsync(await host.StepPart<Border>(1, b => b.GestureRecognizers.Count > 0));
        await host.WaitUntilAsync(() => host.Alerts.Any(a => a.IsOpen));
        host.Alerts.Single(a => a.IsOpen).Answer(true);
        // Waits until the API drops the step before the asserts read both stores.
        await Until(async () => (await user.Todo("Buy milk")).Subtodos!.Count() == 1);
        Assert.Equal(["Find a shop"], (await LocalSteps()).Select(s => s.Title));
        Assert.Equal(["Find a shop"], (await user.Todo("Buy milk")).Subtodos!.Select(s => s.Title));
    }

    [Fact]
    public async Task Job14_a_deleted_todo_leaves_the_list_and_the_api()
    {
        var (host, email) = await api.StartSignedUp();
        using var _ = host;
        await host.AddTodo("Buy milk");
        await host.AddTodo("Call Bob");
        var mark = api.Mark();

        await host.TapInRow("Buy milk", "Delete 🗑️");

        api.WaitFor("DELETE todos/", mark);
        Assert.Equal(["Call Bob"], await host.Titles());
        // Deletion is soft locally: the row stays in the table with IsDeleted set, while the list
        // and the API no longer show it.
        Assert.True((await LocalTodos()).Single(t => t.Title == "Buy milk").IsDeleted);
        Assert.Equal(["Call Bob"], (await (await ApiUser.SignIn(api, email, Password)).Todos()).Select(t => t.Title));
    }

    [Fact]
    public async Task Job15_the_first_launch_of_the_day_greets_by_name_then_by_the_time_of_day()
    {
        var (host, _) = await api.StartSignedUp("Ann Lee");
        using var __ = host;
        // Removing the last-launch date makes the next sync count as the day's first launch.
        Preferences.Remove("appLatestLaunchDate_key");

        await host.SyncCloud();
        // The first-launch greeting uses only the first name, Ann of "Ann Lee".
        await host.Find<Label>(l => l.Text == "Hi, Ann");

        // The next sync is no longer the day's first launch, so it greets by time of day.
        await host.SyncCloud();
        var greeting = await host.Find<Label>(l => l.Text is "Good Morning" or "Good Afternoon" or "Good Evening" or "Sleep Well");
        var icon = await host.Find<Image>();
        // Which greeting shows depends on the clock, so the icon is checked against whichever
        // greeting appeared.
        Assert.Equal(greeting.Text switch { "Good Morning" => "morning.png", "Good Afternoon" => "noon.png", "Good Evening" => "evening.png", _ => "night.png" },
            ((FileImageSource)icon.Source).File);
    }

    [Fact]
    public async Task Job16_log_out_ends_the_session_and_empties_the_local_data_and_a_new_sign_in_brings_each_todo_back_once()
    {
        var (host, email) = await api.StartSignedUp();
        using var _ = host;
        await host.AddTodo("Buy milk");
        await host.AddTodo("Call Bob");
        var mark = api.Mark();

        await host.TapToolbarItem("Log out");

        await host.Shown<WelcomePage>();
        api.WaitFor("POST auth/logout -> 200", mark);
        // Log out clears both the logged-in state and the session data, and the local to-dos are
        // emptied too.
        Assert.False(CoreApp.Instance.GetService<IAppState>().IsLoggedIn);
        Assert.Null(CoreApp.Instance.GetService<ISessionService>().Data);
        Assert.Empty(await LocalTodos());

        var user = await ApiUser.SignIn(api, email, Password);
        // Eight more to-dos are added over HTTP, so the new sign-in must bring back ten.
        for (var i = 0; i < 8; i++)
            await user.Post(new TodoDto { Id = Guid.NewGuid(), Title = $"Todo {i}" });
        await host.SignIn(email, Password);
        await host.Shown<TodosPage>();
        await host.SyncCloud();
        // The sorted title lists are compared with duplicates kept, so a to-do fetched twice fails
        // the test.
        Assert.Equal((await user.Todos()).Select(t => t.Title).Order(), (await LocalTodos()).Select(t => t.Title).Order());
    }

    [Fact]
    public async Task Job17_a_deleted_account_is_logged_out_and_can_no_longer_sign_in()
    {
        var (host, email) = await api.StartSignedUp();
        using var _ = host;
        var mark = api.Mark();

        await host.TapToolbarItem("Delete account");

        await host.Shown<WelcomePage>();
        // Deleting the account calls the delete endpoint and then logs out.
        api.WaitFor("POST users/me/delete -> 200", mark);
        api.WaitFor("POST auth/logout -> 200", mark);
        Assert.False(CoreApp.Instance.GetService<IAppState>().IsLoggedIn);
        // SignIn's EnsureSuccessStatusCode throws once the account is gone.
        await Assert.ThrowsAsync<HttpRequestException>(() => ApiUser.SignIn(api, email, Password));
    }
}

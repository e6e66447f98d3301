using System.Net.Http.Headers;
using System.Reflection;
using System.Net.Http.Json;
using Api.DTO;
using Microsoft.Maui.Controls.Internals;
using MyDay.Host;
using MyDay.Models;
using MyDay.Services;
using MyDay.Tests.Api;
using MyDay.Tests.App;
using MyDay.ViewModels;
using MyDay.Views;
using CommunityToolkit.Mvvm.Input;
using TORLERO.Core.Auth;
using TORLERO.Core.DTO.Request;
using TORLERO.Core.DTO.Response;

namespace MyDay.Tests.Todos;

/// <summary>A user's to-dos on the API stand-in, read and written over plain HTTP beside the app.</summary>
public sealed class ApiUser(HttpClient http)
{
    static async Task<HttpClient> Client(StandIn api)
    {
        var http = new HttpClient { BaseAddress = new Uri(api.BaseUrl) };
        var client = await (await http.PostAsJsonAsync("auth/client/credentials", new { })).Content.ReadFromJsonAsync<ClientCredentialsDto>();
        http.DefaultRequestHeaders.Add(AuthSignature.CLIENT_ID_HEADER_KEY, client!.Id);
        return http;
    }

    public static async Task<ApiUser> SignIn(StandIn api, string email, string password)
    {
        var http = await Client(api);
        var login = await http.PostAsJsonAsync("auth/login", new LoginDto { Email = email, Password = password });
        login.EnsureSuccessStatusCode();
        var token = await login.Content.ReadFromJsonAsync<LoginTokenResponse>();
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token!.AccessToken);
        return new ApiUser(http);
    }

    /// <summary>Resets the password with the mailed code, as from another device; the stand-in then revokes the user's sessions.</summary>
    public static async Task ResetPassword(StandIn api, string email, string password)
    {
        var http = await Client(api);
        var mark = api.Mark();
        (await http.PostAsJsonAsync("auth/password/reset/request", new PasswordResetDto { Email = email })).EnsureSuccessStatusCode();
        var code = api.WaitFor($"MAIL to {email}:", mark)[^5..];
        var confirm = new ConfirmPasswordResetDto { Email = email, Code = code, NewPassword = password, NewPasswordConfirmed = password };
        (await http.PostAsJsonAsync("auth/password/reset/confirm", confirm)).EnsureSuccessStatusCode();
    }

    public async Task<List<TodoDto>> Todos() => (await http.GetFromJsonAsync<List<TodoDto>>("todos"))!;

    public async Task<TodoDto> Todo(string title) => (await Todos()).Single(t => t.Title == title);

    public async Task Post(TodoDto todo) => (await http.PostAsJsonAsync("todos", todo)).EnsureSuccessStatusCode();

    public async Task Put(TodoDto todo) => (await http.PutAsJsonAsync($"todos/{todo.Id}", todo)).EnsureSuccessStatusCode();
}

/// <summary>The to-do list and detail page as their user sees and works them.</summary>
public static class TodoDriver
{
    public const string Password = "Secret1!";

    /// <summary>A fresh app with empty local data, signed up as a new user through the welcome page; TodosPage shown and synced.</summary>
    public static async Task<(MyDayHost Host, string Email)> StartSignedUp(this StandIn api, string name = "Ann Lee")
    {
        var host = api.StartApp();
        try
        {
            await SQLiteDb.LocalDb.ResetOfflineCacheData();
            var email = AppDriver.NewEmail();
            await host.SignUp(name, email, Password);
            await host.Shown<TodosPage>();
            await host.SyncCloud();
            return (host, email);
        }
        catch
        {
            host.Dispose();
            throw;
        }
    }

    /// <summary>Taps Sync Cloud and waits until its sync (after any other) has ended: a test ends so, lest a sync outlive its app.</summary>
    public static async Task SyncCloud(this MyDayHost host)
    {
        var vm = await host.Vm();
        await host.Tap("🔄 Sync Cloud");
        await host.WaitUntilAsync(() => !vm.RefreshTodosCommand.IsRunning);
    }

    public static Task<TodosViewModel> Vm(this MyDayHost host) =>
        host.RunAsync(() => host.ShownPage is TodosDetailPage detail ? detail.ViewModel : ((TodosPage)host.ShownPage).ViewModel);

    /// <summary>The rows of the to-do list, built as its platform builds them for the items it shows.</summary>
    public static Task<List<View>> Rows(this MyDayHost host) => host.RunAsync(() => RowsOf(host.ShownPage));

    static List<View> RowsOf(Page page) => ((ITemplatedItemsView<Cell>)page.FindByName<ListView>("ToDoList")).TemplatedItems
        .Cast<ViewCell>().Select(c => c.View).ToList();

    /// <summary>The texts of the list's header, shown above its rows.</summary>
    public static IReadOnlyList<string> HeaderOf(Page page) => MyDayHost.Texts((View)page.FindByName<ListView>("ToDoList").Header);

    /// <summary>The titles in the list, for a condition checked on the main thread.</summary>
    public static List<string> TitlesOf(Page page) => page is TodosPage ? RowsOf(page).Select(r => ((Todo)r.BindingContext).Title!).ToList() : [];

    public static Task<List<string>> Titles(this MyDayHost host) => host.RunAsync(() => TitlesOf(host.ShownPage));

    /// <summary>Types a to-do's title and taps Add; waits until its row shows, the entry is empty and Add is enabled again.</summary>
    public static async Task AddTodo(this MyDayHost host, string title)
    {
        await host.Type(title);
        await host.Tap("✅ Add To-do");
        await host.WaitUntilAsync(() => TitlesOf(host.ShownPage).Contains(title)
            && MyDayHost.VisibleTree(host.ShownPage).OfType<Entry>().First().Text == ""
            && MyDayHost.VisibleTree(host.ShownPage).OfType<Button>().First().IsEnabled);
    }

    /// <summary>Taps the button with the text in the row of the to-do with the title; waits until its command has ended.</summary>
    public static async Task TapInRow(this MyDayHost host, string title, string button)
    {
        var row = (await host.Rows()).First(r => ((Todo)r.BindingContext).Title == title);
        var tapped = await host.RunAsync(() => MyDayHost.VisibleTree(row).OfType<Button>().First(b => b.Text == button));
        var command = await host.RunAsync(() => (IAsyncRelayCommand)tapped.Command);
        await host.TapAsync(tapped);
        await host.WaitUntilAsync(() => !command.IsRunning);
    }

    /// <summary>Taps the shown page's toolbar item with the text.</summary>
    public static async Task TapToolbarItem(this MyDayHost host, string text) =>
        await host.TapAsync(await host.RunAsync(() => host.ShownPage.ToolbarItems.Single(i => i.Text == text)));

    /// <summary>Waits until a page of the type is shown and the navigation to it has ended.</summary>
    public static Task Shown<T>(this MyDayHost host) where T : Page =>
        host.WaitUntilAsync(() => host.ShownPage is T && NavigationTask.GetValue(host.Window.Page) is null or Task { IsCompleted: true });

    static readonly PropertyInfo NavigationTask = typeof(NavigationPage).GetProperty("CurrentNavigationTask", BindingFlags.Instance | BindingFlags.NonPublic)!;

    /// <summary>The n-th "+" of the detail page: 0 opens the step input, 1 the notes.</summary>
    public static Task<Border> Plus(this MyDayHost host, int index) => host.RunAsync(() => MyDayHost.VisibleTree(host.ShownPage).OfType<Border>()
        .Where(b => b.GestureRecognizers.Count > 0 && MyDayHost.Texts(b).SequenceEqual(["+"])).ElementAt(index));

    /// <summary>Types a step into the detail page's step input and presses Done; waits until it is saved.</summary>
    public static async Task AddStep(this MyDayHost host, string title)
    {
        var vm = await host.Vm();
        var entry = await host.Find<Entry>();
        await host.RunAsync(() =>
        {
            entry.Text = title;
            entry.SendCompleted();
        });
        await host.WaitUntilAsync(() => !vm.AddStepCommand.IsRunning && entry.Text == "");
    }

    /// <summary>A part of the n-th step's row, built as the step list builds it for the step; hidden parts too (the page's XAML hides the rows' delete button).</summary>
    public static Task<T> StepPart<T>(this MyDayHost host, int index, Func<T, bool> match) where T : View => host.RunAsync(() =>
    {
        var steps = ((TodosDetailPage)host.ShownPage).FindByName<CollectionView>("StepsCollectionView");
        var step = steps.ItemsSource.Cast<Step>().ElementAt(index);
        var row = (View)((DataTemplateSelector)steps.ItemTemplate).SelectTemplate(step, steps).CreateContent();
        row.BindingContext = step;
        return row.GetVisualTreeDescendants().OfType<T>().First(match);
    });

    /// <summary>Waits until a condition on the local data or the API holds (a save ends after the tap that starts it).</summary>
    public static async Task Until(Func<Task<bool>> condition)
    {
        for (var waited = 0; !await condition(); waited += 20, await Task.Delay(20))
            if (waited > 10_000)
                throw new TimeoutException("The condition was not met in 10 s");
    }

    public static Task<List<Todo>> LocalTodos() => SQLiteDb.LocalDb.Connection.Table<Todo>().ToListAsync();

    public static Task<List<Step>> LocalSteps() => SQLiteDb.LocalDb.Connection.Table<Step>().ToListAsync();
}

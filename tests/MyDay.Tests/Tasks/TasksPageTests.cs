/*
 * Tests TasksPage after pushing it onto the shown page's navigation stack. It covers the week
 * strip, the seeded task list, adding a task through the sheet, the list and grid toggle, and
 * swipe-to-delete with a confirmation. Rows builds each row from the list's current item template,
 * bound to its item. Every read of the UI runs inside host.RunAsync.
 */
using MyDay.Controls;
using MyDay.Host;
using MyDay.Tests.Api;
using MyDay.Tests.App;
using Microsoft.Maui.Controls.Shapes;

namespace MyDay.Tests.Tasks;

/// <summary>Job 18: TasksPage, opened as the app shows a page, with its calendar strip and task list.</summary>
[Collection(nameof(StandIn))]
public class TasksPageTests(StandIn api)
{
    private static async Task<TasksPage> Open(MyDayHost host)
    {
        // The push runs on the UI thread, after which ShownPage is the new page.
        await host.RunAsync(() => host.ShownPage.Navigation.PushAsync(new TasksPage()));
        return Assert.IsType<TasksPage>(host.ShownPage);
    }

    /// <summary>
    /// Single fails the test if the page shows no CollectionView or more than one.
    /// </summary>
    private static CollectionView List(MyDayHost host) =>
        MyDayHost.VisibleTree(host.ShownPage).OfType<CollectionView>().Single();

    // The rows as the platform realizes them: the list's item template, bound to each item.
    private static List<View> Rows(CollectionView list) =>
        list.ItemsSource.Cast<object>().Select(item =>
        {
            // A new row is built on every call, so it reflects the current ItemsSource and
            // template, such as after the grid toggle.
            var row = (View)list.ItemTemplate.CreateContent();
            row.BindingContext = item;
            return row;
        }).ToList();

    /// <summary>
    /// A row's title is its first text.
    /// </summary>
    private static string Title(View row) => MyDayHost.Texts(row)[0];

    // A tap on the image button, or the button under the image, as the page lays them out.
    private static async Task Tap(MyDayHost host, string image) => await host.TapAsync(await host.Find<View>(v =>
        v is ImageButton { Source: FileImageSource b } && b.File == image
        || v is Button && v.Parent is Grid g && g.Children.OfType<Image>().Any(c => c.Source is FileImageSource f && f.File == image)));

    [Fact]
    public async Task The_page_shows_this_weeks_days_with_today_marked_and_the_tasks()
    {
        using var host = api.StartApp();
        await Open(host);

        var days = await host.RunAsync(() => MyDayHost.VisibleTree(host.ShownPage).OfType<CalendarView>().Single()
            .GetVisualTreeDescendants().OfType<Border>()
            .Select(d => (Texts: MyDayHost.Texts(d), Today: MyDayHost.VisibleTree(d).OfType<Ellipse>().Any())).ToList());
        // The strip has seven days, and exactly one of them is marked today by an Ellipse.
        Assert.Equal(7, days.Count);
        var today = DateTime.Today;
        Assert.Equal([today.ToString("ddd"), today.Day.ToString()], Assert.Single(days, d => d.Today).Texts);
        // The first day is today minus the index of the marked day. For example, today the 10th at
        // index 3 gives the 7th, so the days run 7 to 13. AddDays handles month ends.
        var first = today.AddDays(-days.FindIndex(d => d.Today));
        Assert.Equal(Enumerable.Range(0, 7).Select(i => first.AddDays(i).Day.ToString()), days.Select(d => d.Texts[1]));

        var titles = await host.RunAsync(() => Rows(List(host)).Select(Title).ToList());
        // These are the four tasks the page starts with, in order.
        Assert.Equal(["Design Completion", "Pick up Mi Order", "Prepare iOS for release", "Fix DevOps CI/CD pipeline"], titles);
    }

    [Fact]
    public async Task A_task_added_in_the_sheet_goes_on_top_and_the_toggle_swaps_list_and_grid()
    {
        using var host = api.StartApp();
        var page = await Open(host);

        await Tap(host, "add.png");
        await host.Type("Water the plants");
        await Tap(host, "done.png");

        // The CalendarView showing again means the sheet has closed.
        await host.WaitUntilAsync(() => MyDayHost.VisibleTree(page).OfType<CalendarView>().Any());
        var list = await host.RunAsync(() => List(host));
        Assert.Equal("Water the plants", await host.RunAsync(() => Title(Rows(list)[0])));
        // Four seeded tasks plus the new one make five rows.
        Assert.Equal(5, await host.RunAsync(() => Rows(list).Count));
        await Tap(host, "add.png");
        var field = await host.Find<Entry>();
        // Opening the sheet again shows an empty field, not the previous text.
        Assert.True(string.IsNullOrEmpty(await host.RunAsync(() => field.Text)));
        // The sheet is closed without adding anything.
        await Tap(host, "close_red.png");

        var toggle = await host.Find<Image>(i => i.Source is FileImageSource { File: "tiles.png" });
        await host.TapAsync(toggle);
        await host.RunAsync(() =>
        {
            Assert.Same(page.Resources["TaskGridViewDataTemplate"], list.ItemTemplate);
            Assert.Equal(2, Assert.IsType<GridItemsLayout>(list.ItemsLayout).Span);
            // The toggle's opacity is 1 in grid mode and 0.6 in list mode.
            Assert.Equal(1, toggle.Opacity);
            Assert.Equal("Water the plants", Title(Rows(list)[0]));
        });
        await host.TapAsync(toggle);
        await host.RunAsync(() =>
        {
            Assert.Same(page.Resources["TaskListViewDataTemplate"], list.ItemTemplate);
            Assert.IsType<LinearItemsLayout>(list.ItemsLayout);
            Assert.Equal(0.6, toggle.Opacity);
        });
    }

    [Fact]
    public async Task Swipe_delete_asks_first_and_removes_the_task_once_confirmed()
    {
        using var host = api.StartApp();
        await Open(host);
        var list = await host.RunAsync(() => List(host));

        async Task SwipeDelete(string task) => await host.RunAsync(() =>
        {
            // The row's single right swipe item is invoked directly, as a full swipe would.
            var row = (SwipeView)Rows(list).Single(r => Title(r) == task);
            ((Microsoft.Maui.ISwipeItem)row.RightItems.Single()).OnInvoked();
        });

        await SwipeDelete("Pick up Mi Order");
        var alert = Assert.Single(host.Alerts);
        Assert.Equal(("Remove the Task", "Confirm", "Cancel"), (alert.Title, alert.Accept, alert.Cancel));
        // Answering false leaves all four rows in place.
        alert.Answer(false);
        Assert.Equal(4, await host.RunAsync(() => Rows(list).Count));
        await SwipeDelete("Pick up Mi Order");
        // The first alert stays in Alerts, so the new confirmation is at index 1.
        host.Alerts[1].Answer(true);

        // The removal happens after the confirmation rather than at once, so the test waits for
        // the count to drop.
        await host.WaitUntilAsync(() => Rows(list).Count == 3);
        Assert.DoesNotContain("Pick up Mi Order", await host.RunAsync(() => Rows(list).Select(Title).ToList()));
    }
}

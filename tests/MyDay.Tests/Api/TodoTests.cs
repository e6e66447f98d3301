using System.Reactive.Linq;
using Api.DTO;
using MyDay.Tests.App;
using TORLERO.Core.Exceptions;
using TORLERO.Core.Models;
using static MyDay.Tests.Api.AppClient;

namespace MyDay.Tests.Api;

[Collection(nameof(StandIn))]
public class TodoTests(StandIn standIn)
{
    private static TodoDto NewTodo(string title) => new()
    {
        Id = Guid.NewGuid(),
        Title = title,
        Subtodos = [new SubtodoDto { Id = Guid.NewGuid(), Title = "step 1" }, new SubtodoDto { Id = Guid.NewGuid(), Title = "step 2" }],
    };

    [Fact]
    public async Task TodosAreCreatedReadUpdatedAndDeletedWithSubtodos()
    {
        using var host = standIn.StartApp();
        await SignUp(AppDriver.NewEmail());
        var todo = NewTodo("Buy milk");

        var created = await Rest.Post<TodoDto>("todos", todo);
        todo.Title = "Buy oat milk";
        // Only the first subtodo is kept, copied with IsCompleted set. The read-back then checks
        // both the removal and the change.
        todo.Subtodos = [todo.Subtodos!.First() with { IsCompleted = true }];
        await Rest.Put<TodoDto>($"todos/{todo.Id}", todo);
        var read = await Rest.Get<TodoDto>($"todos/{todo.Id}");
        var all = await Rest.Get<List<TodoDto>>("todos");
        await Rest.Delete<string>($"todos/{todo.Id}");

        Assert.Equal(todo.Id, created.Id);
        Assert.Equal(["step 1", "step 2"], created.Subtodos!.Select(s => s.Title));
        Assert.Equal("Buy oat milk", read.Title);
        Assert.True(Assert.Single(read.Subtodos!).IsCompleted);
        Assert.Equal(todo.Id, Assert.Single(all).Id);
        Assert.Empty(await Rest.Get<List<TodoDto>>("todos"));
        // After deletion a read by id throws NotFoundException to the caller instead of ending
        // quietly with an alert.
        await Assert.ThrowsAsync<NotFoundException>(async () => await Rest.Get<TodoDto>($"todos/{todo.Id}"));
    }

    [Fact]
    public async Task OneUserCannotReadOrChangeAnothersTodos()
    {
        using var host = standIn.StartApp();
        var owner = await SignUp(AppDriver.NewEmail());
        var todo = await Rest.Post<TodoDto>("todos", NewTodo("Private"));
        // This second sign-up replaces the session, so the calls below run as a different user.
        await SignUp(AppDriver.NewEmail());

        Assert.Empty(await Rest.Get<List<TodoDto>>("todos"));
        await Assert.ThrowsAsync<NotFoundException>(async () => await Rest.Get<TodoDto>($"todos/{todo.Id}"));
        await Assert.ThrowsAsync<NotFoundException>(async () => await Rest.Put<TodoDto>($"todos/{todo.Id}", NewTodo("Taken")));
        await Assert.ThrowsAsync<NotFoundException>(async () => await Rest.Delete<string>($"todos/{todo.Id}"));
        Assert.Equal("This to-do id belongs to another user", await host.Refused(Rest.Post<TodoDto>("todos", todo)));
        await Session.SetSession(new SessionData(owner));
        Assert.Equal("Private", (await Rest.Get<TodoDto>($"todos/{todo.Id}")).Title);
    }
}

using System.Reactive.Linq;
using Api.DTO;
using TORLERO.Core.Exceptions;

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
        var app = new TestApp(standIn);
        await app.SignUp(TestApp.NewEmail());
        var todo = NewTodo("Buy milk");

        var created = await app.Rest.Post<TodoDto>("todos", todo);
        todo.Title = "Buy oat milk";
        todo.Subtodos = [todo.Subtodos!.First() with { IsCompleted = true }];
        await app.Rest.Put<TodoDto>($"todos/{todo.Id}", todo);
        var read = await app.Rest.Get<TodoDto>($"todos/{todo.Id}");
        var all = await app.Rest.Get<List<TodoDto>>("todos");
        await app.Rest.Delete<string>($"todos/{todo.Id}");

        Assert.Equal(todo.Id, created.Id);
        Assert.Equal(["step 1", "step 2"], created.Subtodos!.Select(s => s.Title));
        Assert.Equal("Buy oat milk", read.Title);
        Assert.True(Assert.Single(read.Subtodos!).IsCompleted);
        Assert.Equal(todo.Id, Assert.Single(all).Id);
        Assert.Empty(await app.Rest.Get<List<TodoDto>>("todos"));
        await Assert.ThrowsAsync<NotFoundException>(async () => await app.Rest.Get<TodoDto>($"todos/{todo.Id}"));
    }

    [Fact]
    public async Task OneUserCannotReadOrChangeAnothersTodos()
    {
        var owner = new TestApp(standIn);
        await owner.SignUp(TestApp.NewEmail());
        var todo = await owner.Rest.Post<TodoDto>("todos", NewTodo("Private"));
        var other = new TestApp(standIn);
        await other.SignUp(TestApp.NewEmail());

        Assert.Empty(await other.Rest.Get<List<TodoDto>>("todos"));
        await Assert.ThrowsAsync<NotFoundException>(async () => await other.Rest.Get<TodoDto>($"todos/{todo.Id}"));
        await Assert.ThrowsAsync<NotFoundException>(async () => await other.Rest.Put<TodoDto>($"todos/{todo.Id}", NewTodo("Taken")));
        await Assert.ThrowsAsync<NotFoundException>(async () => await other.Rest.Delete<string>($"todos/{todo.Id}"));
        Assert.Empty(await other.Rest.Post<TodoDto>("todos", todo).ToList());
        Assert.Equal(["alert: This to-do id belongs to another user"], other.Interaction.Shown);
        Assert.Equal("Private", (await owner.Rest.Get<TodoDto>($"todos/{todo.Id}")).Title);
    }
}

/*
 * Thin layer over the injected ITodoData: each method forwards to it and returns its observable as
 * is, except GetTodo, which maps the result.
 */
using MyDay.Models;
using MyDay.Data.Contracts;
using System.Reactive;
using System.Reactive.Linq;

namespace MyDay.Business;

public class TodoManager
{
    private ITodoData _data;
    
    public TodoManager(ITodoData data)
    {
        _data = data;
    }

    public IObservable<List<Todo>?> GetAll() { return _data.GetTodos(); }
    public IObservable<Todo?> GetTodo(Guid id) { return _data.Get(id).Select(Todo.FromDTO); }
    public IObservable<Todo> CreateOrUpdate(Todo todo, bool isNew) { return _data.CreateOrUpdate(todo, isNew); }
    public IObservable<Unit> Delete(Todo todo) { return _data.Delete(todo); }
}

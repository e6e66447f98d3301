using MyDay.Models;
using Api.DTO;
using System.Reactive;

namespace MyDay.Data.Contracts;

public interface ITodoData
{
    public IObservable<List<Todo>?> GetTodos();
    public IObservable<TodoDto?> Get(Guid id);
    public IObservable<Todo> CreateOrUpdate(Todo entity, bool isNewRecord);
    public IObservable<Unit> Delete(Todo entity);

    public void ClearCache();
}

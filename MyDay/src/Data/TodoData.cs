using TORLERO.Core.Startup;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;

namespace MyDay.Data;

public class TodoData : MyDay.Data.Contracts.ITodoData
{
    private List<Api.DTO.TodoDto> _cached;
    private TORLERO.Core.Rest.ErrorHandledRestClient RestClient => CoreApp.Instance.GetService<TORLERO.Core.Rest.ErrorHandledRestClient>();

    private IObservable<List<Api.DTO.TodoDto>> _getAll() => RestClient.Get<IEnumerable<Api.DTO.TodoDto>>("todos")
        .Select(todos => todos.ToList()).Do(list => _cached = list);

    public IObservable<List<MyDay.Models.Todo>> GetTodos() => _getAll()
        .Select(list => list.Select(t => MyDay.Models.Todo.FromDTO(t)).OrderByDescending(t => t.CreatedAt).ToList());

    public IObservable<Api.DTO.TodoDto> Get(Guid todoId) => _getAll()
        .Select(list => list.Find(t => t.Id == todoId))
        .SelectMany(item => item == null && todoId != Guid.Empty ?
            RestClient.Get<Api.DTO.TodoDto>($"todos/{todoId}").Do(dto => AddOrUpdateCache(dto)) :
            Observable.Return(item));

    /// <summary>
    /// Does nothing while the list is null, so after ClearCache writes are not recorded until the
    /// next full fetch.
    /// </summary>
    private void AddOrUpdateCache(Api.DTO.TodoDto todo)
    {
        if (_cached != null && todo != null)
        {
            var i = _cached.FindIndex(e => e.Id == todo.Id);
            if (i < 0) _cached.Add(todo);
            else _cached[i] = todo;
        }
    }

    /// <summary>
    /// Observable.Create delays the request until subscription; an empty id or isNewRecord selects
    /// POST, otherwise PUT.
    /// </summary>
    public IObservable<MyDay.Models.Todo> CreateOrUpdate(MyDay.Models.Todo entity, bool isNewRecord) => Observable.Create<Api.DTO.TodoDto>(obs =>
        {
            if (entity.TodoId == Guid.Empty | isNewRecord)
                return RestClient.Post<Api.DTO.TodoDto>("todos", entity.ToDTO()).Subscribe(obs);
            else return RestClient.Put<Api.DTO.TodoDto>($"todos/{entity.TodoId}", entity.ToDTO()).Subscribe(obs);
        }).Do(dto => AddOrUpdateCache(dto)).Select(MyDay.Models.Todo.FromDTO);

    public IObservable<Unit> Delete(MyDay.Models.Todo entity) => RestClient.Delete<string>($"todos/{entity.TodoId}")
        .Do(_ =>
        {
            if (_cached != null) _cached.RemoveAll(e => e.Id == entity.TodoId);
        })
        .Select(_ => Unit.Default);

    public void ClearCache() => _cached = null;
}

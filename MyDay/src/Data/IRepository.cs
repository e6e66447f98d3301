using SQLite;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MyDay.Data;

/// <summary>
/// The new() constraint lets rows be created as fresh T instances; T needs a public parameterless
/// constructor.
/// </summary>
public interface IRepository<T>
    where T : class, new()
{
    /// <summary>
    /// Gets all the records from the database.
    /// </summary>
    /// <returns>A task containing the list of records.</returns>
    public Task<List<T>> Get();

    /// <summary>
    /// Gets a record from the database.
    /// </summary>
    /// <param name="id">The primary key of the record.</param>
    /// <returns>A task containing the record.</returns>
    public Task<T> Get(int id);

    /// <summary>
    /// Gets a record from the database.
    /// </summary>
    /// <param name="id">The primary key of the record.</param>
    /// <returns>A task containing the record.</returns>
    public Task<T> Get(string id);

    /// <summary>
    /// Gets a filtered list of records from the database.
    /// </summary>
    /// <param name="predicate">The filter expression.</param>
    /// <param name="orderBy">The order by expression.</param>
    /// <returns>A task containing the list of records.</returns>
    public Task<List<T>> Get<TValue>(Expression<Func<T, bool>> predicate = null, Expression<Func<T, TValue>> orderBy = null);

    /// <summary>
    /// Gets a single record from the database.
    /// </summary>
    /// <param name="predicate">The filter expression.</param>
    /// <returns>A task containing the record.</returns>
    public Task<T> Get(Expression<Func<T, bool>> predicate);

    public AsyncTableQuery<T> AsQueryable();

    public Task<int> Insert(T entity);

    public Task<int> Update(T entity);

    public Task<int> Delete(T entity);

    /// <summary>
    /// A call with a single string binds to Get(string id), not this; pass an explicit object array
    /// to run SQL without parameters.
    /// </summary>
    public Task<List<T>> Get(string sql, params object[] args);

    /// <summary>
    /// Takes a non-generic IEnumerable, so element types are not checked at compile time.
    /// </summary>
    public Task<int> InsertAll(System.Collections.IEnumerable entities);

    public Task<int> UpdateAll(System.Collections.IEnumerable entities);

    public Task<int> InsertOrReplaceAsync(T entity);

    public Task<int> ExecuteAsync(string query, params object[] args);

    public AsyncTableQuery<T> Table();

}

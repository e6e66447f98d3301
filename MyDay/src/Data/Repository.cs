using TORLERO.Core.Extensions;
using MyDay.Models;
using static MyDay.Services.SQLiteDb;
using SQLite;
using System.Linq.Expressions;

namespace MyDay.Data
{
    public class Repository<T> : IRepository<T> where T : class, IModel, new()
    {
        private SQLiteAsyncConnection _db;
        public Repository()
        { 
            _db = LocalDb.Connection;
        }


        public AsyncTableQuery<T> AsQueryable()
        {
            return _db.Table<T>();
        }

        public async Task<List<T>> Get()
        {
            return await _db.Table<T>().Where(x => !x.IsDeleted).ToListAsync();
        }

        public async Task<List<T>> Get<TValue>(Expression<Func<T, bool>> predicate = null, Expression<Func<T, TValue>> orderBy = null)
        {
            var items = _db.Table<T>();
            if (predicate != null)
                items = items.Where(predicate);

            if (orderBy != null)
                items = items.OrderBy(orderBy);

            return await items.ToListAsync();
        }

        public async Task<T> Get(int id)
        {
            try
            {
                var task = await _db.FindAsync<T>(id);
                return task;
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        public AsyncTableQuery<T> Table()
        {
            return _db.Table<T>();
        }

        public async Task<T> Get(string id)
        {
            var task = await _db.FindAsync<T>(id);
            return task;
        }

        public async Task<T> Get(Expression<Func<T, bool>> predicate)
        {
            var task = await _db.FindAsync<T>(predicate);
            return task;
        }

        public async Task<int> Insert(T entity)
        {
            var task = await _db.InsertAsync(entity);
            return task;
        }
        public async Task<int> Update(T entity)
        {
            var task = await _db.UpdateAsync(entity);
            return task;
        }

        public async Task<int> Delete(T entity)
        {
            var task = await _db.DeleteAsync(entity);
            return task;
        }

        public async Task<List<T>> Get(string sql, params object[] args)
        {
            var task = await _db.QueryAsync<T>(sql, args);
            return task;
        }

        public async Task<int> InsertAll (System.Collections.IEnumerable entities)
        {
            var task = await _db.InsertAllAsync(entities, true);
            return task;
        }

        public async Task<int> UpdateAll(System.Collections.IEnumerable entities)
        {
            var task = await _db.UpdateAllAsync(entities, true);
            return task;
        }

        public async Task<int> InsertOrReplaceAsync(T entity)
        {
            var task = await _db.InsertOrReplaceAsync(entity);
            return task;
        }

        public Task<int> ExecuteAsync(string query, params object[] args)
        {
            try
            {
                var task = _db.ExecuteAsync(query, args);
                return task;
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }
    }
}

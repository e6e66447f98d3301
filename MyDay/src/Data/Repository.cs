/*
 * Generic SQLite repository for model types T, working over one async connection taken from
 * LocalDb. Each method forwards to the connection's table, find, insert, update, delete or raw-SQL
 * calls and returns the awaited result. Only the parameterless Get filters out rows marked
 * IsDeleted; every other read returns deleted rows too.
 */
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
            // The connection is read once, at construction, so LocalDb.Connection must already be
            // set when a repository is created.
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

        /// <summary>
        /// Predicate and orderBy are both optional; with neither, every row is returned, including
        /// deleted ones. TValue must be written out when orderBy is null, since it can't be
        /// inferred from a null argument.
        /// </summary>
        public async Task<List<T>> Get<TValue>(Expression<Func<T, bool>> predicate = null, Expression<Func<T, TValue>> orderBy = null)
        {
            var items = _db.Table<T>();
            if (predicate != null)
                items = items.Where(predicate);

            if (orderBy != null)
                items = items.OrderBy(orderBy);

            return await items.ToListAsync();
        }

        /// <summary>
        /// Looks up by primary key; a missing row gives null rather than an exception.
        /// </summary>
        public async Task<T> Get(int id)
        {
            try
            {
                return await _db.FindAsync<T>(id);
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
            return await _db.FindAsync<T>(id);
        }

        public async Task<T> Get(Expression<Func<T, bool>> predicate)
        {
            return await _db.FindAsync<T>(predicate);
        }

        public async Task<int> Insert(T entity)
        {
            return await _db.InsertAsync(entity);
        }
        public async Task<int> Update(T entity)
        {
            return await _db.UpdateAsync(entity);
        }

        public async Task<int> Delete(T entity)
        {
            return await _db.DeleteAsync(entity);
        }

        /// <summary>
        /// Runs raw SQL with positional ? parameters filled from args, and maps the result columns
        /// onto T by name.
        /// </summary>
        public async Task<List<T>> Get(string sql, params object[] args)
        {
            return await _db.QueryAsync<T>(sql, args);
        }

        /// <summary>
        /// The true argument runs all inserts in one transaction, so a failure part-way stores none
        /// of them.
        /// </summary>
        public async Task<int> InsertAll (System.Collections.IEnumerable entities)
        {
            return await _db.InsertAllAsync(entities, true);
        }

        public async Task<int> UpdateAll(System.Collections.IEnumerable entities)
        {
            return await _db.UpdateAllAsync(entities, true);
        }

        public async Task<int> InsertOrReplaceAsync(T entity)
        {
            return await _db.InsertOrReplaceAsync(entity);
        }

        public Task<int> ExecuteAsync(string query, params object[] args)
        {
            try
            {
                return _db.ExecuteAsync(query, args);
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }
    }
}

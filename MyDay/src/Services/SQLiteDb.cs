using System.Linq;
using MyDay.Constants;
using MyDay.Helpers;
using MyDay.Models;
using MyDay.Services.Contracts;

using SQLite;

namespace MyDay.Services
{
    public class SQLiteDb : ISQLiteDb
    {
        public SQLiteDb()
        {
            GetConnection();
        }
        static object _lock = new object();
        static bool isInitialized = false;

        static SQLiteDb _localDb;

        public static SQLiteDb LocalDb
        {
            get
            {
                if (_localDb == null)
                {
                    // The second null check inside the lock keeps two racing threads from each
                    // creating an instance.
                    lock (_lock)
                    {
                        if (_localDb == null)
                        {
                            _localDb = new SQLiteDb();
                        }
                    }
                }

                return _localDb;
            }
        }

        public SQLiteAsyncConnection Connection;
        public SQLiteAsyncConnection GetConnection()
        {
            // Repeat calls hand back the open connection instead of opening another.
            if (Connection is not null)
                return Connection;

            // FullMutex serializes use of the connection across threads; the final true stores
            // DateTime values as ticks.
            Connection = new SQLiteAsyncConnection(ConstantStrings.DatabasePath, SQLiteOpenFlags.Create |
                                SQLiteOpenFlags.FullMutex |
                                SQLiteOpenFlags.SharedCache |
                                SQLiteOpenFlags.ReadWrite, true);

            if (!isInitialized)
            {
              
                if (!Connection.TableMappings.Any(m => m.MappedType.Name == typeof(Todo).Name))
                {
                    // Blocks until the table exists, so callers never query a missing table.
                    Connection.CreateTableAsync(typeof(Todo)).Wait();
                }
                if (!Connection.TableMappings.Any(m => m.MappedType.Name == typeof(Step).Name))
                {
                    Connection.CreateTableAsync(typeof(Step)).Wait();
                }
            }

            return Connection;
        }

        public static void CloseConnection()
        {
            _localDb.Connection.CloseAsync();
        }

        public static void ResetConnection()
        {
            // The old connection is fully closed before it is replaced; the new one uses the
            // settings path and creates no tables.
            _localDb.Connection.CloseAsync().Wait();
            var dbPath = ApplicationSetting.DBPath;

            _localDb.Connection = new SQLiteAsyncConnection(dbPath,
                SQLiteOpenFlags.Create |
                SQLiteOpenFlags.FullMutex |
                SQLiteOpenFlags.SharedCache |
                SQLiteOpenFlags.ReadWrite, true);
        }

        public async Task ResetOfflineCacheData()
        {
            await Task.Delay(0);
            // Both deletes run concurrently and empty the tables but keep them.
            await Task.WhenAll(
                Connection.DeleteAllAsync<Todo>(),
                Connection.DeleteAllAsync<Step>()
               );
        }


    }
}

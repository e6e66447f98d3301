/*
 * Supplies an async SQLite connection and an awaitable reset of offline cache data.
 */
using System.Threading.Tasks;

namespace MyDay.Services.Contracts
{
	public interface ISQLiteDb
	{
		public SQLite.SQLiteAsyncConnection GetConnection();
        public Task ResetOfflineCacheData();
    }
}

/*
 * Supplies the SQLiteAsyncConnection that callers use for asynchronous database access.
 */
using SQLite;

namespace FenleVik.Data
{
	public interface ISqlite
	{
		SQLiteAsyncConnection GetConnection();
	}
}

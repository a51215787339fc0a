/*
 * Supplies the platform database: an async SQLite connection to a fixed file in the app's personal
 * folder.
 */
using System;
using System.IO;
using FenleVik.Data;
using SQLite;

namespace FenleVik.Client.Droid.Data
{
    public class SqliteDroid : ISqlite
    {
        public SQLiteAsyncConnection GetConnection()
        {
            string sqliteFilename = "fenlevik.db3";
            string libraryPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string path = Path.Combine(libraryPath, sqliteFilename);
            // Each call builds a new connection; true stores DateTime values as ticks.
            return new SQLiteAsyncConnection(path, true);
        }
    }
}

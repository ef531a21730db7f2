// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): the app's SQLite
// cache database, in the local data folder (RALSATIX_DATA_DIR when set).
using System;
using System.IO;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Support;
using SQLite;

namespace SilentiumApps.Xamarin.Base.DataAccess
{
    public class SQLiteHelper : BaseSingleton<SQLiteHelper>
    {
        public SQLiteConnection Connection { get; private set; }

        SQLiteHelper() { }

        /// <summary>
        /// Opens the database file; when its stored version differs from version, every table in
        /// it is dropped first.
        /// </summary>
        public void Init(string name, int version)
        {
            Connection = Open(name);
            Connection.CreateTable<DbVersion>();
            var stored = Connection.Find<DbVersion>(1);
            if (stored == null || stored.Version != version)
            {
                var tables = Connection.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type = ? AND name NOT LIKE ?", "table", "sqlite_%");
                foreach (var table in tables)
                {
                    // Table names cannot be parameters; they come from sqlite_master, quoted.
                    Connection.Execute("DROP TABLE IF EXISTS \"" + table.Replace("\"", "\"\"") + "\"");
                }
                Connection.CreateTable<DbVersion>();
                Connection.Insert(new DbVersion { Id = 1, Version = version });
            }
            Connection.CreateTable<CacheItem>();
        }

        internal static SQLiteConnection Open(string name)
        {
            var folder = Environment.GetEnvironmentVariable("RALSATIX_DATA_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            Directory.CreateDirectory(folder);
            return new SQLiteConnection(Path.Combine(folder, name));
        }

        class DbVersion
        {
            [PrimaryKey]
            public int Id { get; set; }
            public int Version { get; set; }
        }
    }
}

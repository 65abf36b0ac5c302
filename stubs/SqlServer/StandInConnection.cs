// Stand-in for SQL Server: a connection that ignores the SQL Server connection string and opens the
// SQLite file named by the setting TPCORE_DB, creating it from src/Data/tpcore.sql the first time.
using System;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServer.StandIn
{
    public class StandInConnection : SqliteConnection
    {
        private static readonly object CreateLock = new object();
        private string _file;

        static StandInConnection()
        {
            // The default bundle's loader fails under Mono, so the provider is named here.
            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());
        }

        public override string ConnectionString
        {
            get { return base.ConnectionString; }
            set
            {
                _file = Environment.GetEnvironmentVariable("TPCORE_DB") ?? "tpcore.db";
                base.ConnectionString = new SqliteConnectionStringBuilder { DataSource = _file }.ToString();
            }
        }

        protected override DbProviderFactory DbProviderFactory
        {
            get { return StandInFactory.Instance; }
        }

        public override void Open()
        {
            lock (CreateLock)
            {
                bool create = !File.Exists(_file);
                base.Open();
                if (create)
                {
                    using (var command = CreateCommand())
                    {
                        command.CommandText = ToSqlite(ReadSchema());
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        private static string ReadSchema()
        {
            using (var stream = typeof(StandInConnection).Assembly.GetManifestResourceStream("tpcore.sql"))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Turns the T-SQL of the schema script into SQLite: an identity column becomes SQLite's
        /// INTEGER PRIMARY KEY, which numbers new rows the same way.
        /// </summary>
        private static string ToSqlite(string sql)
        {
            sql = Regex.Replace(sql, @"\bINT\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)", "INTEGER", RegexOptions.IgnoreCase);
            return StandInServices.Rewrite(sql);
        }
    }
}

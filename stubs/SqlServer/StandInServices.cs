// Stand-in for SQL Server: EF6's provider services, taking the provider manifest and each command's
// SQL from EF6's own SqlProviderServices and rewriting the few T-SQL forms that SQLite lacks.
using System;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.SqlServer;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServer.StandIn
{
    public class StandInServices : DbProviderServices
    {
        public static readonly StandInServices Instance = new StandInServices();

        private static DbProviderServices Sql
        {
            get { return SqlProviderServices.Instance; }
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            return new StandInCommandDefinition(Sql.CreateCommandDefinition(providerManifest, commandTree));
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "2012";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return Sql.GetProviderManifest(manifestToken);
        }

        /// <summary>
        /// The file is created when it is first opened, so the database always exists.
        /// </summary>
        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, System.Data.Entity.Core.Metadata.Edm.StoreItemCollection storeItemCollection)
        {
            return true;
        }

        /// <summary>
        /// Rewrites the T-SQL that SqlProviderServices writes into SQLite's forms; parameters stay
        /// parameters.
        /// </summary>
        public static string Rewrite(string sql)
        {
            sql = sql.Replace("[dbo].", "");
            sql = Regex.Replace(sql, @"(?<![\w'])N'", "'");
            sql = Regex.Replace(sql, @"\b(n?varchar)\s*\(\s*max\s*\)", "$1", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"^(\s*)INSERT\s+(?!INTO\b)", "$1INSERT INTO ", RegexOptions.Multiline);
            sql = Regex.Replace(sql, @"^(\s*)DELETE\s+(?!FROM\b)", "$1DELETE FROM ", RegexOptions.Multiline);
            // The identity SELECT follows the INSERT's VALUES line with no ';' between them.
            sql = Regex.Replace(sql, @"^(VALUES\b.*?)\s*$(\s*^SELECT\b)", "$1;$2", RegexOptions.Multiline);
            sql = sql.Replace("@@ROWCOUNT", "changes()").Replace("scope_identity()", "last_insert_rowid()");
            sql = Regex.Replace(sql, @"OFFSET\s+(\S+)\s+ROWS\s+FETCH\s+NEXT\s+(\S+)\s+ROWS\s+ONLY", "LIMIT $2 OFFSET $1");
            return RewriteTop(sql);
        }

        /// <summary>
        /// SELECT TOP (n) becomes a LIMIT n at the end of that SELECT: before the ')' that closes
        /// its subquery, or at the end of the text.
        /// </summary>
        private static string RewriteTop(string sql)
        {
            var top = new Regex(@"SELECT\s+TOP\s*\(\s*([^)]+?)\s*\)\s*");
            Match match;
            while ((match = top.Match(sql)).Success)
            {
                int end = match.Index + match.Length, depth = 0;
                bool quoted = false;
                for (; end < sql.Length; end++)
                {
                    char c = sql[end];
                    if (c == '\'') quoted = !quoted;
                    else if (quoted) continue;
                    else if (c == '(') depth++;
                    else if (c == ')' && depth-- == 0) break;
                }
                var rewritten = new StringBuilder(sql);
                rewritten.Insert(end, " LIMIT " + match.Groups[1].Value + " ");
                rewritten.Remove(match.Index, match.Length);
                rewritten.Insert(match.Index, "SELECT ");
                sql = rewritten.ToString();
            }
            return sql;
        }

        /// <summary>
        /// Builds a SQLite command from each command that SqlProviderServices' definition creates.
        /// </summary>
        private class StandInCommandDefinition : DbCommandDefinition
        {
            private readonly DbCommandDefinition _sqlDefinition;

            public StandInCommandDefinition(DbCommandDefinition sqlDefinition)
            {
                _sqlDefinition = sqlDefinition;
            }

            public override DbCommand CreateCommand()
            {
                using (DbCommand sqlCommand = _sqlDefinition.CreateCommand())
                {
                    var command = new SqliteCommand(Rewrite(sqlCommand.CommandText));
                    foreach (DbParameter parameter in sqlCommand.Parameters)
                    {
                        command.Parameters.Add(new SqliteParameter(parameter.ParameterName, parameter.Value ?? DBNull.Value));
                    }
                    return command;
                }
            }
        }
    }
}

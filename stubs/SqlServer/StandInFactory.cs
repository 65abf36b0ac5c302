// Stand-in for SQL Server: the provider factory that EF6 finds under System.Data.SqlClient.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace SqlServer.StandIn
{
    /// <summary>
    /// Creates SQLite connections, commands and parameters, where SqlClientFactory creates
    /// SqlConnection, SqlCommand and SqlParameter.
    /// </summary>
    public class StandInFactory : DbProviderFactory
    {
        public static readonly StandInFactory Instance = new StandInFactory();

        public override DbConnection CreateConnection()
        {
            return new StandInConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new SqliteCommand();
        }

        public override DbParameter CreateParameter()
        {
            return new SqliteParameter();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Dynamic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using QuabeVan.NodeFunctions;
using SqlServer.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuabeVan.Tests
{
    /// <summary>
    /// Calls the library as edge-js does, on a fresh database for each test.
    /// </summary>
    public static class Node
    {
        static Node()
        {
            DbConfiguration.SetConfiguration(new StandInConfiguration());
        }

        /// <summary>
        /// Points the SQL Server stand-in at a new, empty database file.
        /// </summary>
        public static void FreshDatabase()
        {
            string dir = Path.GetDirectoryName(Environment.GetEnvironmentVariable("TPCORE_DB"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("TPCORE_DB", Path.Combine(dir, Guid.NewGuid().ToString("N") + ".db"));
        }

        public static object Invoke(object input)
        {
            return new NodeFactoryService().InvokeService(input).Result;
        }

        public static object Service(string name)
        {
            IDictionary<string, object> input = new ExpandoObject();
            input["service"] = name;
            return Invoke(input);
        }

        /// <summary>
        /// Calls one function of a set, with whole numbers as int, as edge-js passes them.
        /// </summary>
        public static IDictionary<string, object> Call(string service, string function, object request = null)
        {
            object set = Service(service);
            var func = (Func<object, Task<object>>)set.GetType().GetProperty(function).GetValue(set);
            IDictionary<string, object> input = new ExpandoObject();
            if (request != null)
                foreach (var property in request.GetType().GetProperties())
                    input[property.Name] = property.GetValue(request);
            return (IDictionary<string, object>)func(input).Result;
        }

        /// <summary>
        /// Runs SQL with parameters on the test's database through the stand-in.
        /// </summary>
        public static object Sql(string sql, params object[] values)
        {
            using (var connection = StandInFactory.Instance.CreateConnection())
            {
                connection.ConnectionString = "";
                connection.Open();
                var command = (SqliteCommand)connection.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                return command.ExecuteScalar();
            }
        }
    }
}

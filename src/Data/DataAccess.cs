/*
 * Hands out Entity Framework contexts for two databases: the configured core context, a context
 * over a second database built from its own metadata and SQL connection settings, and a core
 * context with lazy loading turned on. Each property builds a new context on every read, so
 * callers own the context and should dispose it. Nothing is cached or shared between calls.
 */
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Objects;
using System.Data.SqlClient;

namespace QuabeVan.Data
{
    public class DataAccess
    {
        /// <summary>
        /// Uses the connection string named tpcoreEntities from the application configuration.
        /// </summary>
        public static DbContext Context
        {
            get
            {
                return new tpcoreEntities();
            }
        }

        /// <summary>
        /// Built on GetOldConnection, whose metadata names a different model from the core context.
        /// </summary>
        public static DbContext OldContext
        {
            get
            {
                EntityConnection conn = GetOldConnection();
                ObjectContext octxt = new ObjectContext(conn);
                // The context owns the ObjectContext, so disposing it releases the connection too.
                tpcoreEntities ctx = new tpcoreEntities(octxt, true);
                return ctx;
            }
        }

        public static DbContext NodeJsContext
        {
            get
            {
                EntityConnection conn = GetConnection();
                ObjectContext octxt = new ObjectContext(conn);
                // An ObjectContext built on a connection leaves lazy loading off whatever the model says.
                octxt.ContextOptions.LazyLoadingEnabled = true;
                tpcoreEntities ctx = new tpcoreEntities(octxt, true);
                return ctx;
            }
        }

        #region Private methods

        private static EntityConnection GetConnection()
        {
            // The entity connection string combines the three model resources (conceptual,
            // storage, mapping) with an inner SQL Server connection string.
            EntityConnectionStringBuilder entityBuilder = new EntityConnectionStringBuilder();
            SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();

            entityBuilder.Metadata = "res://*/Data.TropcialCoreDb.csdl|res://*/Data.TropcialCoreDb.ssdl|res://*/Data.TropcialCoreDb.msl";
            entityBuilder.Provider = "System.Data.SqlClient";

            //sql
            sqlBuilder.DataSource = "core-db.example";
            sqlBuilder.InitialCatalog = "tpcore";
            // MultipleActiveResultSets lets one connection keep several readers open. Lazy loading
            // needs this when related rows are fetched while a query is still being enumerated.
            sqlBuilder.MultipleActiveResultSets = true;
            sqlBuilder.UserID = "app_user";
            sqlBuilder.Password = "<password>";

            entityBuilder.ProviderConnectionString = sqlBuilder.ToString();

            // The connection is only constructed, not opened; Entity Framework opens it when the
            // context first queries.
            var conn = new EntityConnection(entityBuilder.ToString());

            return conn;
        }

        private static EntityConnection GetOldConnection()
        {
            EntityConnectionStringBuilder entityBuilder = new EntityConnectionStringBuilder();
            SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();

            entityBuilder.Metadata = "res://*/Data.TropcialDb.csdl|res://*/Data.TropcialDb.ssdl|res://*/Data.TropcialDb.msl";
            entityBuilder.Provider = "System.Data.SqlClient";

            //old DB
            sqlBuilder.DataSource = "legacy-db.example";
            sqlBuilder.InitialCatalog = "TEX";
            sqlBuilder.MultipleActiveResultSets = true;
            sqlBuilder.UserID = "legacy_user";
            sqlBuilder.Password = "<password>";

            entityBuilder.ProviderConnectionString = sqlBuilder.ToString();

            var conn = new EntityConnection(entityBuilder.ToString());

            return conn;
        }
        #endregion
    }
}

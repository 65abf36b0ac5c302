// Stand-in for SQL Server: registers, under the invariant name System.Data.SqlClient, a provider
// whose connections open a local SQLite file. Tests and the start register it before the first context.
using System.Data.Entity;
using System.Threading.Tasks;

namespace SqlServer.StandIn
{
    public class StandInConfiguration : DbConfiguration
    {
        public const string InvariantName = "System.Data.SqlClient";

        public StandInConfiguration()
        {
            SetProviderFactory(InvariantName, StandInFactory.Instance);
            SetProviderServices(InvariantName, StandInServices.Instance);
        }

        /// <summary>
        /// Sets this configuration for the process; edge-js calls it before the first service.
        /// </summary>
        public Task<object> Register(object input)
        {
            SetConfiguration(new StandInConfiguration());
            return Task.FromResult<object>(true);
        }
    }
}

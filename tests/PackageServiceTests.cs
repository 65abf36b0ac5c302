/*
 * Checks that importing a cached package record inserts a row the first time a tracking number is
 * seen and updates that row on later imports. It also checks that the package can be read back by
 * id, by tracking number and by manifest. The test starts on a fresh database and creates a
 * manifest first so the package has one to point at.
 */
using System.Collections.Generic;
using System.Linq;
using QuabeVan.Services;
using Xunit;

namespace QuabeVan.Tests
{
    public class PackageServiceTests
    {
        /// <summary>
        /// Builds a cached package record with every value held as a string, and only the manifest
        /// id, tracking number and description varying.
        /// </summary>
        public static Dictionary<string, string> Cached(int mid, string trackingNo, string description)
        {
            return new Dictionary<string, string>
            {
                { "skybox", "1001" }, { "skid", "4" }, { "mid", mid.ToString() }, { "trackingNo", trackingNo },
                { "description", description }, { "shipper", "Acme" }, { "pieces", "2" }, { "weight", "12" },
                { "value", "100" }, { "ttvalue", "680" }, { "duty", "0" }, { "vat", "0" }, { "opt", "0" },
                { "fuelFee", "1" }, { "brokerageFee", "2" }, { "freight", "10" }, { "insurance", "5" }, { "shippingValue", "20" }
            };
        }

        [Fact]
        public void ImportPackageFromRedisInsertsThenUpdatesByTrackingNumber()
        {
            Node.FreshDatabase();
            int mid = ManifestFunctionsTests.Create(1);
            var service = new PackageService();

            int id = service.ImportPackageFromRedis(Cached(mid, "TRK1", "shoes"));
            Assert.True(id > 0);
            // A second import of the same tracking number returns 0 rather than an id, and the row
            // count below stays at one.
            Assert.Equal(0, service.ImportPackageFromRedis(Cached(mid, "TRK1", "boots")));
            Assert.Equal(1L, Node.Sql("SELECT COUNT(*) FROM package"));

            var byId = service.GetPackage(id);
            Assert.Equal("boots", byId.Description);
            Assert.Equal(mid, byId.ManifestId);
            Assert.Equal("skid", byId.ContainerType);
            // The expected TTD value matches the record's ttvalue of 680, not its value of 100.
            Assert.Equal(680m, byId.ValueTtd);
            Assert.Equal(id, service.GetPackage("TRK1").PackageId);
            Assert.Null(service.GetPackage("nothing"));

            service.ImportPackageFromRedis(Cached(mid, "TRK2", "hats"));
            Assert.Equal(new[] { "TRK1", "TRK2" }, service.GetManifestPackages(mid).Select(p => p.TrackingNo).OrderBy(t => t));
            // A manifest id with no packages gives an empty list, not null.
            Assert.Empty(service.GetManifestPackages(mid + 1));
        }
    }
}

/*
 * Tests the manifest life cycle through the "manifest" calls: creating, listing, closing and
 * shipping, plus the answers for an unknown id. Every test starts from FreshDatabase, so the first
 * manifest gets a predictable id and the counts start at zero. Create is public and static because
 * ManifestDocumentTests uses it to open manifests of a given type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuabeVan.Domain;
using QuabeVan.Services;
using Xunit;

namespace QuabeVan.Tests
{
    public class ManifestFunctionsTests
    {
        public ManifestFunctionsTests()
        {
            Node.FreshDatabase();
        }

        /// <summary>
        /// The call answers the new id, or -1 when the create is refused, and that -1 is compared
        /// directly in the test below.
        /// </summary>
        public static int Create(int mtype)
        {
            return (int)Node.Call("manifest", "createManifest", new { username = "ann", mtype })["manifestId"];
        }

        private static Manifest Get(int mid)
        {
            return (Manifest)Node.Call("manifest", "getManifest", new { mid })["manifest"];
        }

        [Fact]
        public void CreateManifestOpensOneManifestPerType()
        {
            var created = Node.Call("manifest", "createManifest", new { username = "ann", mtype = 1 });
            // The message is compared word for word, so any change to its text breaks this test.
            Assert.Equal("Manifest succesfully created!", created["message"]);
            var manifest = (Manifest)created["manifest"];
            Assert.Equal((int)created["manifestId"], manifest.ManifestId);
            Assert.Equal(1, manifest.StageId);
            Assert.Equal("Open", manifest.StageName);
            Assert.Equal("ann", manifest.CreatedBy);

            // A second type 1 create while one is still open is refused: it answers -1 and writes
            // no row. A type 2 create is still allowed.
            var second = Node.Call("manifest", "createManifest", new { username = "bob", mtype = 1 });
            Assert.Equal(-1, second["manifestId"]);
            Assert.Equal("There is a previous manifest open.", second["message"]);
            Assert.Equal(1L, Node.Sql("SELECT COUNT(*) FROM manifest"));
            Assert.True(Create(2) > 0);
        }

        [Fact]
        public void ManifestsAreListedByIdByTypeNewestFirstAndByStage()
        {
            int first = Create(1);
            // Closing the first manifest is what lets the second type 1 manifest open.
            Node.Call("manifest", "closeManifest", new { username = "ann", mid = first });
            int second = Create(1);
            int other = Create(2);

            Assert.Equal("Open", Get(second).StageName);
            var listing = (List<Manifest>)Node.Call("manifest", "getManifestsByType", new { mtype = 1 })["listing"];
            // getManifestsByType lists newest first, so second comes before first, and each entry
            // carries its stage name.
            Assert.Equal(new[] { second, first }, listing.Select(m => m.ManifestId));
            Assert.Equal(new[] { "Open", "Closed" }, listing.Select(m => m.StageName));
            // GetManifestByStage(1) returns only the open manifests, also newest first, so the
            // closed first manifest is left out.
            Assert.Equal(new[] { other, second }, new ManifestService().GetManifestByStage(1).Select(m => m.ManifestId));
            Assert.Equal(new[] { "Open", "Closed", "Verified", "Broker", "DutiesConfirmed", "Delivered" },
                new ManifestStageService().GetData().OrderBy(s => s.StageId).Select(s => s.Name));
        }

        [Fact]
        public void CloseManifestClosesOnce()
        {
            int mid = Create(1);
            Assert.Equal("Manifest Succesfully Closed", Node.Call("manifest", "closeManifest", new { username = "bob", mid })["message"]);
            var closed = Get(mid);
            Assert.Equal(2, closed.StageId);
            Assert.Equal("bob", closed.PreparedBy);
            // A repeated close is refused with its own message.
            Assert.Equal("Manifest already closed.", Node.Call("manifest", "closeManifest", new { username = "bob", mid })["message"]);
        }

        [Fact]
        public void ShipManifestShipsOnceWithTheAwb()
        {
            int mid = Create(1);
            // Shipping moves an open manifest straight to stage 3, stores the AWB and stamps
            // today's date.
            Assert.Equal("Manifest Shipped", Node.Call("manifest", "shipManifest", new { username = "bob", mid, awb = "123-456" })["message"]);
            var shipped = Get(mid);
            Assert.Equal(3, shipped.StageId);
            Assert.Equal("123-456", shipped.Awb);
            Assert.Equal(DateTime.Today, shipped.ShipDate.Value.Date);
            // A repeated ship is refused and keeps the first AWB, as the next assert shows.
            Assert.Equal("Manifest already shipped.", Node.Call("manifest", "shipManifest", new { username = "bob", mid, awb = "789" })["message"]);
            Assert.Equal("123-456", Get(mid).Awb);
        }

        [Fact]
        public void AnUnknownManifestAnswersTheErrorEntry()
        {
            // An unknown id makes getManifest answer null, while close and ship answer with an
            // "error" key instead.
            Assert.Null(Get(404));
            Assert.True(Node.Call("manifest", "closeManifest", new { username = "bob", mid = 404 }).ContainsKey("error"));
            Assert.True(Node.Call("manifest", "shipManifest", new { username = "bob", mid = 404, awb = "1" }).ContainsKey("error"));
        }
    }
}

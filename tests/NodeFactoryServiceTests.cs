/*
 * Checks that asking for a service by name gives an object exposing that set's functions as
 * properties, and that an unknown name or null input gives a dictionary holding an error message
 * instead.
 */
using System.Collections.Generic;
using System.Dynamic;
using Xunit;

namespace QuabeVan.Tests
{
    public class NodeFactoryServiceTests
    {
        [Fact]
        public void InvokeServiceHandsBackEachFunctionSetAndAnErrorOtherwise()
        {
            Assert.NotNull(Node.Service("users").GetType().GetProperty("authenticate"));
            Assert.NotNull(Node.Service("manifest").GetType().GetProperty("createManifest"));
            Assert.NotNull(Node.Service("customer").GetType().GetProperty("findCustomers"));

            // The cast shows that error replies are string-to-string dictionaries, unlike the
            // object-valued replies of function calls.
            var unknown = (IDictionary<string, string>)Node.Service("billing");
            Assert.Equal("The Service you requested does not exists", unknown["error"]);
            var none = (IDictionary<string, string>)Node.Invoke(null);
            Assert.Equal("Input is required to use this service.", none["error"]);
        }
    }
}

/*
 * Exercises the customer calls made through Node.Call: saving, paging and searching customers.
 * Each test seeds rows with CustomerService.Insert and reads them back through the "customer"
 * calls, so the asserts check both the stored rows and the shape of each answer. The constructor
 * runs FreshDatabase before every Fact, so row ids and counts are as on a fresh database.
 */
using System.Collections.Generic;
using System.Linq;
using QuabeVan.Domain;
using QuabeVan.Services;
using Xunit;

namespace QuabeVan.Tests
{
    public class CustomerFunctionsTests
    {
        public CustomerFunctionsTests()
        {
            Node.FreshDatabase();
        }

        /// <summary>
        /// Mobile and area are fixed, so only skybox, name and email vary between seeded rows.
        /// </summary>
        private static void Insert(int skybox, string name, string email)
        {
            new CustomerService().Insert(new Owner { SkyBox = skybox, Name = name, Email = email, Mobile = "555", Area = "North" });
        }

        private static Owner Get(int customerId)
        {
            return (Owner)Node.Call("customer", "getCustomer", new { customerId })["customer"];
        }

        [Fact]
        public void SaveCustomerUpdatesAKnownCustomerOnly()
        {
            // This is the first row of a fresh database, so the saveCustomer call below addresses
            // it as id 1.
            Insert(1001, "Ann Lee", "ann@example.test");
            var saved = Node.Call("customer", "saveCustomer",
                new { id = 1, skybox = 1001, name = "Ann Grey", mobile = "777", email = "grey@example.test", area = "South", isBusiness = true });
            Assert.Equal(true, saved["saved"]);
            var customer = Get(1);
            Assert.Equal(new object[] { "Ann Grey", "777", "grey@example.test", "South", true },
                new object[] { customer.Name, customer.Mobile, customer.Email, customer.Area, customer.IsBusiness });

            // An unknown id still answers saved true, but it adds no row: the count stays 1 and
            // getCustomer for 99 returns null.
            Assert.Equal(true, Node.Call("customer", "saveCustomer",
                new { id = 99, skybox = 1, name = "X", mobile = "", email = "", area = "" })["saved"]);
            Assert.Equal(1L, Node.Sql("SELECT COUNT(*) FROM customer"));
            Assert.Null(Get(99));
        }

        [Fact]
        public void GetCustomersPagedOrdersBySkyboxAndRoundsPagesUp()
        {
            // Rows go in with descending skyboxes, so the ascending order asserted below must come
            // from the query and not from the insert order.
            for (int i = 45; i >= 1; i--)
                Insert(1000 + i, "Customer " + i, i + "@example.test");

            // 45 rows in pages of 20 give pages of 20, 20 and 5. TotalPages is therefore 3, which
            // is 45 / 20 rounded up, and page 3 holds skyboxes 1041 to 1045.
            var pager = (DataPager<Owner>)Node.Call("customer", "getCustomersPaged", new { currentPage = 3, pageSize = 20 })["data"];
            Assert.Equal(3, pager.TotalPages);
            Assert.Equal(Enumerable.Range(1041, 5), pager.Records.Select(o => o.SkyBox.Value));
        }

        [Fact]
        public void FindCustomersMatchesNameEmailOrSkybox()
        {
            Insert(1234, "Ann Lee", "ann@example.test");
            Insert(5678, "Bob Ray", "bob@mail.test");
            Insert(9012, "Cy Dunn", "cy@example.test");

            // "Ray" matches a name and "example" matches two emails. "23" matches only because it
            // is part of skybox 1234, so skybox is searched by its digits.
            List<Owner> Find(string text) => (List<Owner>)Node.Call("customer", "findCustomers", new { text })["data"];
            Assert.Equal(new[] { "Bob Ray" }, Find("Ray").Select(o => o.Name));
            Assert.Equal(new[] { "Ann Lee", "Cy Dunn" }, Find("example").Select(o => o.Name).OrderBy(n => n));
            Assert.Equal(new[] { "Ann Lee" }, Find("23").Select(o => o.Name));
        }
    }
}

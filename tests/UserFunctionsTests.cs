/*
 * Exercises the user functions through the same calls the Node host makes, each test on a fresh
 * database seeded with a clerk role and an admin role whose generated ids serve as role ids. Users
 * are saved through saveUser and read back through getUser, getUsers or authenticate, so most
 * checks depend on saveUser working first. Reply values are cast to domain types such as User and
 * lists of UserRole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuabeVan.Domain;
using Xunit;

namespace QuabeVan.Tests
{
    public class UserFunctionsTests
    {
        /// <summary>
        /// Row id of the clerk role, read back through last_insert_rowid in the constructor.
        /// </summary>
        private readonly int _clerk;
        private readonly int _admin;

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own database file and
        /// both roles.
        /// </summary>
        public UserFunctionsTests()
        {
            Node.FreshDatabase();
            _clerk = Convert.ToInt32(Node.Sql("INSERT INTO role (role_name) VALUES (@p0); SELECT last_insert_rowid();", "clerk"));
            _admin = Convert.ToInt32(Node.Sql("INSERT INTO role (role_name) VALUES (@p0); SELECT last_insert_rowid();", "admin"));
        }

        /// <summary>
        /// Saving an existing username edits that user instead of adding a second one, as the
        /// create-then-edit test shows.
        /// </summary>
        private static IDictionary<string, object> Save(string username, string password, int roleId, string firstname = "Ann")
        {
            return Node.Call("users", "saveUser", new { username, password, firstname, lastname = "Lee", email = "ann@example.test", mobile = "555", roleId });
        }

        [Fact]
        public void GetRolesListsTheRoles()
        {
            var roles = (List<UserRole>)Node.Call("users", "getRoles")["roles"];
            // Roles are expected in insertion order, clerk before admin.
            Assert.Equal(new[] { "clerk", "admin" }, roles.Select(r => r.RoleName));
        }

        [Fact]
        public void SaveUserCreatesThenEditsKeepingThePasswordWhenEmpty()
        {
            Assert.Equal(true, Save("ann", "secret", _clerk)["saved"]);
            var created = (User)Node.Call("users", "getUser", new { username = "ann" })["user"];
            Assert.Equal("Ann", created.FirstName);
            Assert.Equal("clerk", created.RoleName);

            // The second save passes an empty password and the admin role, and the authenticate
            // call below proves that the old password "secret" still works.
            Assert.Equal(true, Save("ann", "", _admin, "Anne")["saved"]);
            var edited = (User)Node.Call("users", "getUser", new { username = "ann" })["user"];
            Assert.Equal("Anne", edited.FirstName);
            Assert.Equal("admin", edited.RoleName);
            Assert.Equal(true, Node.Call("users", "authenticate", new { username = "ann", password = "secret" })["valid"]);
        }

        [Fact]
        public void GetUserOfAnUnknownNameGivesAnEmptyUser()
        {
            var user = (User)Node.Call("users", "getUser", new { username = "nobody" })["user"];
            // An unknown name gives a User whose Username is empty rather than a null user.
            Assert.Equal(string.Empty, user.Username);
        }

        [Fact]
        public void GetUsersAndGetUsersByRoleFillTheRoleName()
        {
            Save("ann", "a", _clerk);
            Save("bob", "b", _admin);

            var all = (List<User>)Node.Call("users", "getUsers")["users"];
            // The names are sorted before comparing, so the check does not depend on the order in
            // which getUsers returns them.
            Assert.Equal(new[] { "ann:clerk", "bob:admin" }, all.Select(u => u.Username + ":" + u.RoleName).OrderBy(s => s));
            var admins = (List<User>)Node.Call("users", "getUsersByRole", new { roleId = _admin })["users"];
            Assert.Equal("bob:admin", admins.Select(u => u.Username + ":" + u.RoleName).Single());
        }

        [Fact]
        public void DeleteUserRemovesTheUser()
        {
            Save("ann", "a", _clerk);
            Assert.Equal(true, Node.Call("users", "deleteUser", new { username = "ann" })["deleted"]);
            Assert.Equal(string.Empty, ((User)Node.Call("users", "getUser", new { username = "ann" })["user"]).Username);
        }

        [Fact]
        public void EnableUserSetsTheFlag()
        {
            Save("ann", "a", _clerk);
            Node.Call("users", "enableUser", new { username = "ann", enabled = true });
            Assert.True(((User)Node.Call("users", "getUser", new { username = "ann" })["user"]).Enabled);
            // Here enabled is passed as the string "false", while above it is a bool, so
            // enableUser must accept both forms.
            Node.Call("users", "enableUser", new { username = "ann", enabled = "false" });
            Assert.False(((User)Node.Call("users", "getUser", new { username = "ann" })["user"]).Enabled);
        }

        [Fact]
        public void AuthenticateAcceptsOnlyTheRightPasswordOfAKnownUser()
        {
            Save("ann", "secret", _clerk);
            var valid = Node.Call("users", "authenticate", new { username = "ann", password = "secret" });
            Assert.Equal(true, valid["valid"]);
            Assert.Equal("clerk", ((User)valid["user"]).RoleName);
            Assert.Equal(false, Node.Call("users", "authenticate", new { username = "ann", password = "wrong" })["valid"]);
            // An unknown username gives valid false, the same as a wrong password.
            Assert.Equal(false, Node.Call("users", "authenticate", new { username = "bob", password = "secret" })["valid"]);
        }
    }
}

using System;
using System.Linq;
using Privobex.Data;
using Privobex.Otter;
using Privobex.Otter.Data;
using Privobex.Otter.Security.UserDirectories;
using Privobex.Tests.Otter;
using Xunit;

namespace Privobex.Tests.OtterSecurity
{
    [Collection(OtterDatabaseCollection.Name)]
    public sealed class BuiltInDirectoryTests
    {
        /// <summary>
        /// Eight hex characters are appended to every user and group name, keeping runs on the
        /// shared database apart.
        /// </summary>
        private readonly string s = Guid.NewGuid().ToString("N").Substring(0, 8);

        private void AddUser(string name, string password, params string[] groups)
        {
            // Groups are stored as XML, one <Group Name="..."/> element per group, with the same
            // suffix as the user. The display name is the upper-cased name plus the suffix, for
            // example "BOB 1a2b3c4d".
            DB.Users_CreateOrUpdateUser(name + s, name.ToUpperInvariant() + " " + s, name + s + "@corp.test", "<Groups>" + string.Concat(groups.Select(g => $"<Group Name=\"{g}{s}\"/>")) + "</Groups>", (YNIndicator)false);
            BuiltInDirectory.SetPassword(name + s, password);
        }

        [Fact]
        public void SignInThroughTheSeededDefaultDirectoryChecksThePasswordHash()
        {
            this.AddUser("ann", "ann-pw", "Devs");
            // The configured directory id resolves to the built-in directory; ids 2 and 3 resolve
            // to the LDAP and multi-domain directories.
            var dir = Assert.IsType<BuiltInDirectory>(Factory.CreateUserDirectory(OtterConfig.Web.UserDirectoryId));
            Assert.IsType<LdapDirectory>(Factory.CreateUserDirectory(2));
            Assert.IsType<MultiDomainActiveDirectory>(Factory.CreateUserDirectory(3));

            var ann = dir.TryGetAndValidateUser("ann" + s, "ann-pw");
            Assert.Equal("ann" + s, ann.Name);
            // Group membership ignores case ("devs" matches "Devs"), but passwords don't ("Ann-pw"
            // is refused).
            Assert.True(ann.IsMemberOfGroup("devs" + s));
            Assert.Null(dir.TryGetAndValidateUser("ann" + s, "Ann-pw"));
            Assert.Null(dir.TryGetAndValidateUser("nobody" + s, "ann-pw"));

            var stored = DB.Users_GetUser("ann" + s).Users.Single();
            // The stored password is a hash with its own salt. CheckPassword needs both.
            Assert.True(BuiltInDirectory.CheckPassword("ann-pw", stored.Password_Bytes, stored.Salt_Bytes));
            Assert.False(BuiltInDirectory.CheckPassword("wrong", stored.Password_Bytes, stored.Salt_Bytes));
        }

        [Fact]
        public void FindsUsersGroupsAndMembers()
        {
            this.AddUser("ann", "a", "Devs");
            this.AddUser("bob", "b", "Devs", "Ops");
            this.AddUser("cid", "c", "Ops");
            var dir = new BuiltInDirectory();

            Assert.Equal("bob" + s + "@corp.test", dir.TryGetUser("bob" + s).EmailAddress);
            Assert.Null(dir.TryGetUser("nobody" + s));
            // Group lookup ignores case as well.
            Assert.Equal("Ops" + s, dir.TryGetGroup("OPS" + s).Name);
            Assert.Equal(new[] { "ann" + s, "bob" + s, "cid" + s }, dir.FindUsers(s).Select(u => u.Name).OrderBy(n => n));
            // "BOB " plus the suffix matches only bob's display name, so search covers display
            // names as well as user names.
            Assert.Equal(new[] { "bob" + s }, dir.FindUsers("BOB " + s).Select(u => u.Name));
            Assert.Equal(new[] { "Devs" + s, "Ops" + s }, dir.FindGroups(s).Select(g => g.Name).OrderBy(n => n));
            Assert.Equal(new[] { "bob" + s, "cid" + s }, dir.GetGroupMembers("Ops" + s).Select(u => u.Name).OrderBy(n => n));
        }
    }
}

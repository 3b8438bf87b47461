using System.Linq;
using Privobex.Otter.Security.UserDirectories;
using Xunit;

namespace Privobex.Tests.OtterSecurity
{
    public sealed class LdapDirectoryTests : IClassFixture<SlapdFixture>
    {
        private readonly SlapdFixture slapd;

        public LdapDirectoryTests(SlapdFixture slapd) => this.slapd = slapd;

        /// <summary>
        /// A fresh directory is made for every call, rooted at the fixture's suffix on its loopback
        /// port.
        /// </summary>
        private LdapDirectory Ldap() => new LdapDirectory { SearchRootPath = this.slapd.RootPath };

        [Fact]
        public void LdapSignInChecksThePassword()
        {
            var user = this.Ldap().TryGetAndValidateUser("alice", "alice-pw");
            Assert.Equal("alice", user.Name);
            Assert.Equal("Alice Able", user.DisplayName);
            Assert.True(user.IsMemberOfGroup("Admins"));

            Assert.Null(this.Ldap().TryGetAndValidateUser("alice", "bob-pw"));
            // A wrong password and an unknown user both give null.
            Assert.Null(this.Ldap().TryGetAndValidateUser("nobody", "x"));
        }

        [Fact]
        public void LdapFindsUsersAndGroups()
        {
            var dir = this.Ldap();
            Assert.Equal("bob@corp.test", dir.TryGetUser("bob").EmailAddress);
            Assert.Null(dir.TryGetUser("nobody"));
            Assert.Equal("Devs", dir.TryGetGroup("Devs").Name);
            Assert.Equal(new[] { "bob" }, dir.FindUsers("b").Select(u => u.Name));
            Assert.Equal(new[] { "Devs" }, dir.FindGroups("D").Select(g => g.Name));
        }

        [Fact]
        public void LdapFollowsNestedGroups()
        {
            var dir = this.Ldap();
            var carol = dir.TryGetUser("carol");
            // Carol is in Ops directly and in Devs only because Ops is a member of Devs, so
            // membership follows nested groups.
            Assert.True(carol.IsMemberOfGroup("Ops"));
            Assert.True(carol.IsMemberOfGroup("Devs"));
            Assert.False(carol.IsMemberOfGroup("Admins"));
            // Devs' members include carol through nested Ops, expanded down to users.
            Assert.Equal(new[] { "alice", "bob", "carol" }, dir.GetGroupMembers("Devs").Select(u => u.Name).OrderBy(n => n));
        }

        [Fact]
        public void ForestSignInChecksThePassword()
        {
            // The multi-domain directory names users in name@domain form.
            var user = new MultiDomainActiveDirectory().TryGetAndValidateUser("alice@corp.test", "alice-pw");
            Assert.Equal("alice@corp.test", user.Name);
            Assert.True(user.IsMemberOfGroup("Devs"));

            Assert.Null(new MultiDomainActiveDirectory().TryGetAndValidateUser("alice@corp.test", "wrong"));
        }

        [Fact]
        public void ForestFindsUsersAndGroups()
        {
            var dir = new MultiDomainActiveDirectory();
            var bob = dir.TryGetUser("bob@corp.test");
            Assert.Equal("Bob Baker", bob.DisplayName);
            Assert.True(bob.IsMemberOfGroup("Devs"));
            Assert.False(bob.IsMemberOfGroup("Admins"));
            Assert.Equal("Admins@corp.test", dir.TryGetGroup("Admins@corp.test").Name);
            Assert.Null(dir.TryGetUser("nobody@corp.test"));
            Assert.Equal(new[] { "carol@corp.test" }, dir.FindUsers("car").Select(u => u.Name));
            Assert.Equal("alice@CORP", dir.TryParseLogonUser(@"CORP\alice").Name);
            // DomainId equality ignores the case of the user part.
            Assert.Contains(new DomainId(null, "alice"), new System.Collections.Generic.HashSet<DomainId> { new DomainId(null, "ALICE") });
        }
    }
}

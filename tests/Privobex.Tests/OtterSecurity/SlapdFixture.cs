using System;
using System.Diagnostics;
using System.IO;

namespace Privobex.Tests.OtterSecurity
{
    /// <summary>
    /// Debian's slapd on a free loopback port with a throwaway directory shaped like an Active
    /// Directory domain (corp.test): the AD attributes the directories search, a root DSE naming the
    /// domain and configuration contexts, a crossRef for the domain, and users and groups with nested
    /// membership. The port is also set as Mono's default LDAP server, which the forest stand-in uses.
    /// </summary>
    public sealed class SlapdFixture : IDisposable
    {
        /// <summary>
        /// Every entry's DN and both root DSE naming contexts are built from this base.
        /// </summary>
        public const string Suffix = "DC=corp,DC=test";
        /// <summary>
        /// These are AD attributes and classes that slapd's stock schemas lack; without them the
        /// directories' searches on sAMAccountName, memberOf and objectCategory find nothing.
        /// Case-insensitive matching is what lets lookups ignore case. "user" is auxiliary so it
        /// can be added to inetOrgPerson entries.
        /// </summary>
        private const string Schema = @"
attributetype ( 1.3.6.1.4.1.32473.1.1.1 NAME 'sAMAccountName' EQUALITY caseIgnoreMatch SUBSTR caseIgnoreSubstringsMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 SINGLE-VALUE )
attributetype ( 1.3.6.1.4.1.32473.1.1.2 NAME 'userPrincipalName' EQUALITY caseIgnoreMatch SUBSTR caseIgnoreSubstringsMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 SINGLE-VALUE )
attributetype ( 1.3.6.1.4.1.32473.1.1.3 NAME 'objectCategory' EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 )
attributetype ( 1.3.6.1.4.1.32473.1.1.4 NAME 'memberOf' EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 )
attributetype ( 1.3.6.1.4.1.32473.1.1.5 NAME 'defaultNamingContext' EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 SINGLE-VALUE )
attributetype ( 1.3.6.1.4.1.32473.1.1.6 NAME 'configurationNamingContext' EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 SINGLE-VALUE )
attributetype ( 1.3.6.1.4.1.32473.1.1.7 NAME 'dnsRoot' EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 )
attributetype ( 1.3.6.1.4.1.32473.1.1.8 NAME 'nETBIOSName' EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 SINGLE-VALUE )
objectclass ( 1.3.6.1.4.1.32473.1.2.1 NAME 'user' AUXILIARY MAY ( sAMAccountName $ userPrincipalName $ objectCategory $ memberOf ) )
objectclass ( 1.3.6.1.4.1.32473.1.2.2 NAME 'group' SUP top STRUCTURAL MUST cn MAY ( member $ sAMAccountName $ objectCategory $ memberOf ) )
objectclass ( 1.3.6.1.4.1.32473.1.2.3 NAME 'container' SUP top STRUCTURAL MUST cn )
objectclass ( 1.3.6.1.4.1.32473.1.2.4 NAME 'crossRef' SUP top STRUCTURAL MUST cn MAY ( dnsRoot $ nETBIOSName $ objectCategory ) )
";
        /// <summary>
        /// Each fixture gets its own temp directory, removed in Dispose.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "otter-slapd-" + Guid.NewGuid().ToString("N"));
        private readonly Process slapd;

        public SlapdFixture()
        {
            this.Port = TestHost.FreePort();

            Directory.CreateDirectory(Path.Combine(this.dir, "db"));
            File.WriteAllText(Path.Combine(this.dir, "ad.schema"), Schema);
            // The empty "dn:" entry is the root DSE. Its naming contexts point at the domain and
            // at the configuration tree that holds the crossRef.
            File.WriteAllText(Path.Combine(this.dir, "rootdse.ldif"), $"dn:\ndefaultNamingContext: {Suffix}\nconfigurationNamingContext: CN=Configuration,{Suffix}\n");
            // userPassword can only be used to bind, never read. Everything else is readable by
            // anyone, so searches work without binding.
            File.WriteAllText(Path.Combine(this.dir, "slapd.conf"), $@"include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
include {this.dir}/ad.schema
modulepath /usr/lib/ldap
moduleload back_mdb
rootDSE {this.dir}/rootdse.ldif
database mdb
suffix ""{Suffix}""
rootdn ""cn=admin,{Suffix}""
rootpw admin-secret
directory {this.dir}/db
access to attrs=userPassword by anonymous auth by * none
access to * by * read
");
            // "-d 0" keeps slapd in the foreground, so Kill stops the server itself.
            this.slapd = Process.Start(new ProcessStartInfo("/usr/sbin/slapd", $"-d 0 -f {this.dir}/slapd.conf -h ldap://127.0.0.1:{this.Port}/") { UseShellExecute = false, RedirectStandardError = true });
            // Redirected stderr is drained with an empty handler so a full pipe can't block slapd.
            this.slapd.ErrorDataReceived += (s, e) => { };
            this.slapd.BeginErrorReadLine();
            // Entries are loaded only once the port accepts connections.
            TestHost.WaitForPort(this.Port, this.slapd, () => string.Empty);

            File.WriteAllText(Path.Combine(this.dir, "data.ldif"), Data());
            // The load binds as the rootdn, which the access rules don't restrict.
            TestHost.Run("/usr/bin/ldapadd", $"-x -H ldap://127.0.0.1:{this.Port} -D cn=admin,{Suffix} -w admin-secret -f {this.dir}/data.ldif");

            // Serverless LDAP paths used by the multi-domain directory resolve to this slapd.
            AppDomain.CurrentDomain.SetData("System.DirectoryServices.DefaultLdapHost", "127.0.0.1");
            AppDomain.CurrentDomain.SetData("System.DirectoryServices.DefaultLdapPort", this.Port.ToString());
        }

        public int Port { get; }
        public string RootPath => $"LDAP://127.0.0.1:{this.Port}/{Suffix}";

        public void Dispose()
        {
            // Kill throws InvalidOperationException once the process has exited; it is swallowed
            // so the directory is still deleted.
            try { this.slapd.Kill(); this.slapd.WaitForExit(5000); } catch (InvalidOperationException) { }
            try { Directory.Delete(this.dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Users list their groups through memberOf, and groups list their members through member.
        /// The two are written separately and must agree. The trailing blank line ends the LDIF
        /// entry.
        /// </summary>
        private static string User(string name, string display, string password, params string[] groups) => $@"dn: CN={name},{Suffix}
objectClass: inetOrgPerson
objectClass: user
cn: {name}
sn: {name}
sAMAccountName: {name}
userPrincipalName: {name}@corp.test
displayName: {display}
mail: {name}@corp.test
objectCategory: CN=Person,CN=Schema,CN=Configuration,{Suffix}
objectCategory: user
userPassword: {password}
" + string.Concat(Array.ConvertAll(groups, g => $"memberOf: CN={g},{Suffix}\n")) + "\n";

        /// <summary>
        /// A group's memberOf names its parent groups. Ops names Devs, and Devs lists Ops as a
        /// member, giving the chain carol, Ops, Devs.
        /// </summary>
        private static string Group(string name, string[] memberOf, params string[] members) => $@"dn: CN={name},{Suffix}
objectClass: group
cn: {name}
sAMAccountName: {name}
objectCategory: CN=Group,CN=Schema,CN=Configuration,{Suffix}
objectCategory: group
" + string.Concat(Array.ConvertAll(members, m => $"member: CN={m},{Suffix}\n")) + string.Concat(Array.ConvertAll(memberOf, g => $"memberOf: CN={g},{Suffix}\n")) + "\n";

        /// <summary>
        /// Entries come parent before child because ldapadd rejects an entry whose parent doesn't
        /// exist yet.
        /// </summary>
        private static string Data() => $@"dn: {Suffix}
objectClass: dcObject
objectClass: organization
o: corp
dc: corp

dn: CN=Configuration,{Suffix}
objectClass: container
cn: Configuration

dn: CN=Partitions,CN=Configuration,{Suffix}
objectClass: container
cn: Partitions

dn: CN=CORP,CN=Partitions,CN=Configuration,{Suffix}
objectClass: crossRef
cn: CORP
objectCategory: Crossref
dnsRoot: corp.test
nETBIOSName: CORP

" + User("alice", "Alice Able", "alice-pw", "Admins", "Devs")
  + User("bob", "Bob Baker", "bob-pw", "Devs")
  + User("carol", "Carol Cole", "carol-pw", "Ops")
  + Group("Admins", new string[0], "alice")
  + Group("Devs", new string[0], "alice", "bob", "Ops")
  + Group("Ops", new[] { "Devs" }, "carol");
    }
}

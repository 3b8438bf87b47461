// Stand-in for what Mono's System.DirectoryServices lacks and for the Active Directory forest this
// machine has no access to. On .NET Framework every type here passes straight through to
// System.DirectoryServices[.ActiveDirectory]. Under Mono:
//  - the forest is the default LDAP server (Mono's settings: AppDomain data
//    "System.DirectoryServices.DefaultLdapHost"/"DefaultLdapPort", or the config section
//    "mainsoft.directoryservices/settings" keys servername/port), named by the
//    defaultNamingContext of its root DSE, with one domain and no trusts;
//  - "GC://" paths, paths naming a forest domain instead of a server, serverless "LDAP://<dn>"
//    paths and ".../RootDSE" are mapped to "LDAP://<default server>/<dn>";
//  - a bind name that is no DN (an account name or user@domain, as Active Directory accepts) is
//    looked up by sAMAccountName/userPrincipalName and replaced by the entry's DN;
//  - DirectorySearcher.Sort (not implemented by Mono) is kept but not sent, and a searcher with
//    no root searches the default naming context.
//  - disposing an entry or searcher first forgets the reader thread of Mono's LDAP connection, which
//    Mono's Disconnect would abort while it ends on its own (a race that can abort the process).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Reflection;
using SDS = System.DirectoryServices;
using SDSAD = System.DirectoryServices.ActiveDirectory;

namespace MonoDirectoryServices
{
    internal static class DirectoryHost
    {
        public static bool IsMono { get; } = Type.GetType("Mono.Runtime") != null;

        public static string DefaultServer
        {
            get
            {
                var config = ConfigurationManager.GetSection("mainsoft.directoryservices/settings") as NameValueCollection;
                var host = AppDomain.CurrentDomain.GetData("System.DirectoryServices.DefaultLdapHost") as string ?? config?["servername"] ?? "localhost";
                var port = AppDomain.CurrentDomain.GetData("System.DirectoryServices.DefaultLdapPort") as string ?? config?["port"] ?? "389";
                return host + ":" + port;
            }
        }

        /// <summary>DC=corp,DC=example -> corp.example</summary>
        public static string DnToDomainName(string dn) => string.Join(".", dn.Split(',').Select(p => p.Trim()).Where(p => p.StartsWith("DC=", StringComparison.OrdinalIgnoreCase)).Select(p => p.Substring(3)));
        public static string DomainNameToDn(string name) => string.Join(",", name.Split('.').Select(p => "DC=" + p));

        public static string ForestRootDn()
        {
            using (var rootDse = new DirectoryEntry("LDAP://" + DefaultServer))
                return rootDse.Properties["defaultNamingContext"].Value as string ?? throw new InvalidOperationException("The LDAP server at " + DefaultServer + " names no defaultNamingContext in its root DSE.");
        }

        /// <summary>
        /// Mono's LDAP client aborts its reader thread when it disconnects, just as the closed socket
        /// ends that thread on its own; the two race (a NullReferenceException, or Mono aborting the
        /// whole process). With the reader forgotten first, Disconnect leaves it to end on its own.
        /// </summary>
        public static void ForgetReader(object owner, Type ownerType)
        {
            if (!IsMono)
                return;

            const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic;
            var ldap = ownerType.GetField("_conn", Fields)?.GetValue(owner);
            var connection = ldap?.GetType().GetField("conn", Fields)?.GetValue(ldap);
            connection?.GetType().GetField("reader", Fields)?.SetValue(connection, null);
        }

        public static string MapPath(string path)
        {
            if (!IsMono || string.IsNullOrEmpty(path))
                return path;

            int schemeEnd = path.IndexOf("://", StringComparison.Ordinal);
            if (schemeEnd < 0)
                return path;

            var scheme = path.Substring(0, schemeEnd);
            if (!scheme.Equals("GC", StringComparison.OrdinalIgnoreCase) && !scheme.Equals("LDAP", StringComparison.OrdinalIgnoreCase))
                return path;

            var rest = path.Substring(schemeEnd + 3);
            int slash = rest.IndexOf('/');
            var host = slash < 0 ? rest : rest.Substring(0, slash);
            var dn = slash < 0 ? string.Empty : rest.Substring(slash + 1);

            if (host.Contains("="))
            {
                // serverless binding: the whole rest is a DN
                dn = rest;
                host = string.Empty;
            }

            if (host.Length == 0 || IsForestDomain(host))
            {
                if (host.Length > 0 && dn.Length == 0)
                    dn = DomainNameToDn(host);
                host = DefaultServer;
            }
            else if (scheme.Equals("LDAP", StringComparison.OrdinalIgnoreCase) && !dn.Equals("RootDSE", StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }

            if (dn.Equals("RootDSE", StringComparison.OrdinalIgnoreCase))
                dn = string.Empty;

            return "LDAP://" + host + (dn.Length > 0 ? "/" + dn : string.Empty);
        }

        /// <summary>
        /// A DNS name in the forest, or a NetBIOS domain name the forest's partitions list.
        /// </summary>
        private static bool IsForestDomain(string host)
        {
            if (host.Contains(":"))
                return false;
            try
            {
                if (!host.Contains("."))
                    return IsNetBiosDomain(host);

                var forest = DnToDomainName(ForestRootDn());
                return host.Equals(forest, StringComparison.OrdinalIgnoreCase) || host.EndsWith("." + forest, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool IsNetBiosDomain(string name)
        {
            using (var rootDse = new DirectoryEntry("LDAP://" + DefaultServer))
            {
                if (!(rootDse.Properties["configurationNamingContext"].Value is string configuration) || name.IndexOfAny(new[] { '(', ')', '*', '\\', '\0' }) >= 0)
                    return false;
                using (var partitions = new DirectoryEntry("LDAP://" + DefaultServer + "/CN=Partitions," + configuration))
                using (var searcher = new DirectorySearcher(partitions, "(nETBIOSName=" + name + ")"))
                    return searcher.FindOne() != null;
            }
        }

        public static string MapBindName(string path, string userName)
        {
            if (!IsMono || string.IsNullOrEmpty(userName) || userName.Contains("="))
                return userName;

            var name = userName.Contains("\\") ? userName.Substring(userName.IndexOf('\\') + 1) : userName;
            name = name.Replace("\\", @"\5c").Replace("*", @"\2a").Replace("(", @"\28").Replace(")", @"\29").Replace("\0", @"\00");
            try
            {
                using (var root = new DirectoryEntry(path))
                using (var searcher = new DirectorySearcher(root, "(|(sAMAccountName=" + name + ")(userPrincipalName=" + name + "))"))
                {
                    var result = searcher.FindOne();
                    if (result == null)
                        return userName;

                    var adsPath = result.Path;
                    int slash = adsPath.IndexOf('/', adsPath.IndexOf("://", StringComparison.Ordinal) + 3);
                    return slash < 0 ? userName : adsPath.Substring(slash + 1);
                }
            }
            catch (Exception)
            {
                return userName;
            }
        }
    }

    public class DirectoryEntry : SDS.DirectoryEntry
    {
        public DirectoryEntry()
        {
        }
        public DirectoryEntry(string path)
            : base(DirectoryHost.MapPath(path))
        {
        }
        public DirectoryEntry(string path, string username, string password)
            : this(DirectoryHost.MapPath(path), username, password, true)
        {
        }
        private DirectoryEntry(string mappedPath, string username, string password, bool mapped)
            : base(mappedPath, DirectoryHost.MapBindName(mappedPath, username), password)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                DirectoryHost.ForgetReader(this, typeof(SDS.DirectoryEntry));
            base.Dispose(disposing);
        }
    }

    public class DirectorySearcher : SDS.DirectorySearcher
    {
        private SDS.SortOption sort;

        public DirectorySearcher()
            : this(null, null)
        {
        }
        public DirectorySearcher(string filter)
            : this(null, filter)
        {
        }
        public DirectorySearcher(SDS.DirectoryEntry searchRoot)
            : this(searchRoot, null)
        {
        }
        public DirectorySearcher(SDS.DirectoryEntry searchRoot, string filter)
            : base(searchRoot, filter)
        {
            if (searchRoot == null && DirectoryHost.IsMono)
                this.SearchRoot = new DirectoryEntry("LDAP://" + DirectoryHost.DefaultServer + "/" + DirectoryHost.ForestRootDn());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                DirectoryHost.ForgetReader(this, typeof(SDS.DirectorySearcher));
            base.Dispose(disposing);
        }

        public new SDS.SortOption Sort
        {
            get => DirectoryHost.IsMono ? this.sort : base.Sort;
            set
            {
                if (DirectoryHost.IsMono)
                    this.sort = value;
                else
                    base.Sort = value;
            }
        }
    }

    public sealed class Forest : IDisposable
    {
        private readonly SDSAD.Forest forest;

        private Forest(SDSAD.Forest forest, string name, IEnumerable<Domain> domains)
        {
            this.forest = forest;
            this.Name = name;
            this.Domains = domains.ToList();
        }

        public string Name { get; }
        public List<Domain> Domains { get; }

        public static Forest GetCurrentForest()
        {
            if (!DirectoryHost.IsMono)
            {
                var f = SDSAD.Forest.GetCurrentForest();
                return new Forest(f, f.Name, f.Domains.Cast<SDSAD.Domain>().Select(d => new Domain(d.Name)));
            }

            var name = DirectoryHost.DnToDomainName(DirectoryHost.ForestRootDn());
            return new Forest(null, name, new[] { new Domain(name) });
        }

        /// <summary>The stand-in forest trusts no other domain.</summary>
        public List<TrustRelationshipInformation> GetAllTrustRelationships()
        {
            if (this.forest == null)
                return new List<TrustRelationshipInformation>();

            return this.forest.GetAllTrustRelationships().Cast<SDSAD.TrustRelationshipInformation>()
                .Select(t => new TrustRelationshipInformation(t.SourceName, t.TargetName, t.TrustType, t.TrustDirection))
                .ToList();
        }

        public void Dispose() => this.forest?.Dispose();
    }

    public sealed class Domain
    {
        public Domain(string name) => this.Name = name;

        public string Name { get; }

        public static Domain GetDomain(SDSAD.DirectoryContext context)
        {
            using (var d = SDSAD.Domain.GetDomain(context))
                return new Domain(d.Name);
        }
    }

    public sealed class TrustRelationshipInformation
    {
        public TrustRelationshipInformation(string sourceName, string targetName, SDSAD.TrustType trustType, SDSAD.TrustDirection trustDirection)
        {
            this.SourceName = sourceName;
            this.TargetName = targetName;
            this.TrustType = trustType;
            this.TrustDirection = trustDirection;
        }

        public string SourceName { get; }
        public string TargetName { get; }
        public SDSAD.TrustType TrustType { get; }
        public SDSAD.TrustDirection TrustDirection { get; }
    }
}

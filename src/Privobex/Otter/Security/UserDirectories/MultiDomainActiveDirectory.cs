/*
 * Looks up users and groups in Active Directory across a forest, through the forest's global
 * catalog, the domains it trusts, and one extra configured domain. Each lookup builds an LDAP
 * filter from escaped names and picks a searcher through CreateSearcher, which uses the configured
 * credentials only for the extra domain. Matches are then wrapped in the nested user and group
 * types. A user loads its direct groups as soon as it is built and runs a full recursive group
 * search the first time a membership check misses. The list of trusted domains is built once per
 * instance, on first use, and is searched after the forest-wide catalog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using Inedo.Diagnostics;
using Inedo.Documentation;
using Privobex.Extensibility.UserDirectories;
using Inedo.Serialization;
using DirectoryEntry = MonoDirectoryServices.DirectoryEntry;
using DirectorySearcher = MonoDirectoryServices.DirectorySearcher;
using Forest = MonoDirectoryServices.Forest;
using Domain = MonoDirectoryServices.Domain;
using TrustRelationshipInformation = MonoDirectoryServices.TrustRelationshipInformation;

namespace Privobex.Otter.Security.UserDirectories
{
    [DisplayName("Active Directory Domain Forest (Legacy)")]
    [Description("ProGet will use the global catalog for the current forest, and also all domains which have an inbound trust. If you only have one domain, the LDAP directory should be used instead.")]
    public sealed class MultiDomainActiveDirectory : LdapDirectoryBase
    {
        /// <summary>
        /// Wrapping the trust enumeration in Lazy means it queries the forest only on the first
        /// search, and the default Lazy mode runs that query once even if several threads start at
        /// the same time.
        /// </summary>
        private Lazy<HashSet<string>> trustedDomains;
        public MultiDomainActiveDirectory()
        {
            trustedDomains = new Lazy<HashSet<string>>(GetTrustedDomains);
        }

        [Persistent]
        public string AdditionalDomainName { get; set; }
        [Persistent]
        public string AdditionalDomainUserName { get; set; }
        /// <summary>
        /// This password is used with AdditionalDomainUserName both for binds to the extra domain
        /// and for resolving domain names in GetDomainFullName.
        /// </summary>
        [Persistent(Encrypted = true)]
        public string AdditionalDomainPassword { get; set; }

        public override RichDescription GetDescription()
        {
            return new RichDescription(new UnprocessedText("Active Directory with Multiple Domains"));
        }

        public override IUserDirectoryUser TryGetUser(string userName)
        {
            if (string.IsNullOrEmpty(userName)) throw new ArgumentNullException(nameof(userName));

            SearchResult result;
            // The search result is not needed here; the "user" category makes the lookup build a
            // user object.
            return this.TryGetPrincipalInternal("user", userName, out result) as IUserDirectoryUser;
        }
        public override IUserDirectoryGroup TryGetGroup(string groupName)
        {
            if (string.IsNullOrEmpty(groupName)) throw new ArgumentNullException(nameof(groupName));

            SearchResult result;
            return this.TryGetPrincipalInternal("group", groupName, out result) as IUserDirectoryGroup;
        }
        [Obsolete("Please use TryGetUser and TryGetGroup instead")]
        public override IUserDirectoryPrincipal TryGetPrincipal(string principalName)
        {
            if (string.IsNullOrEmpty(principalName)) throw new ArgumentNullException(nameof(principalName));

            SearchResult result;
            // A null category searches users and groups together and decides which one it found
            // from the objectCategory of the result.
            return this.TryGetPrincipalInternal(null, principalName, out result);
        }
        public override IUserDirectoryUser TryGetAndValidateUser(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName)) throw new ArgumentNullException(nameof(userName));
            if (string.IsNullOrEmpty(password)) throw new ArgumentNullException(nameof(password));

            SearchResult result;
            // The lookup runs with the directory's normal bind, and the result's Path is then
            // reused for a second bind made with the user's own name and password.
            var user = this.TryGetPrincipalInternal("user", userName, out result) as ActiveDirectoryUser;
            if (user == null || result == null)
                return null;

            using (DirectoryEntry ldap = new DirectoryEntry(result.Path, user.UserName, password))
            using (DirectorySearcher userSearch = new DirectorySearcher(ldap))
            {
                try
                {
                    // Searching forces the bind, so a non-null result means the directory accepted
                    // the password. A rejected password usually shows up as an exception, which is
                    // logged, and null is returned.
                    var ldapUser = userSearch.FindOne();
                    if (ldapUser != null)
                        return user;
                }
                catch (Exception ex)
                {
                    this.LogDebug($"Searcher could not find user \"{userName}\", error was: {ex}");
                }
            }

            return null;
        }
        public override IEnumerable<IUserDirectoryUser> FindUsers(string searchTerm)
        {
            return this.FindPrincipalsInternal("user", searchTerm).OfType<IUserDirectoryUser>();
        }
        public override IEnumerable<IUserDirectoryGroup> FindGroups(string searchTerm)
        {
            return this.FindPrincipalsInternal("group", searchTerm).OfType<IUserDirectoryGroup>();
        }
        public override IEnumerable<IUserDirectoryPrincipal> FindPrincipals(string searchTerm)
        {
            return this.FindPrincipalsInternal(null, searchTerm);
        }
        public override IUserDirectoryUser TryParseLogonUser(string logonUser)
        {
            if (string.IsNullOrEmpty(logonUser)) throw new ArgumentNullException(nameof(logonUser));
            this.LogDebug("Attempting to parse LOGON_USER...");

            // When the name cannot be parsed, this skips straight to the final log line and
            // returns null.
            DomainId domainId = DomainId.Parse(logonUser);
            if (domainId != null)
            {
                this.LogDebug("Attempting to get user: " + domainId.ToString());

                var user = this.TryGetUser(domainId.ToString());
                if (user == null)
                {
                    this.LogDebug("User was not found in domain \"" + domainId.Domain + "\", searching other domains...");
                    using (Forest currentForest = Forest.GetCurrentForest())
                    {
                        this.LogDebug("Current forest is: " + currentForest.Name);
                        // Keeps forest domains whose DNS name has at least two labels and whose
                        // first label equals the parsed domain, ignoring case. For example, with
                        // domain "CORP", the forest domain "corp.example.local" matches but
                        // "eu.corp.example.local" does not.
                        var domains = currentForest.Domains.Cast<Domain>()
                            .Select(d => new { d = d , p = d.Name.Split('.') })
                            .Where(a => a.p.Length > 1 && string.Equals(a.p[0], domainId.Domain, StringComparison.OrdinalIgnoreCase))
                            .Select(a => a.d)
                            .ToList();

                        this.LogDebug("Other domains in forest:");
                        foreach (var domain in domains)
                            this.LogDebug(" - " + domain.Name);

                        if (domains.Count == 1)
                            return this.TryGetUser(domainId.Id + "@" + domains[0].Name);
                        else
                            this.LogDebug("Match count was not 1.");
                    }
                }
                else
                {
                    this.LogDebug("User found: " + user.Name);
                    return user;
                }
            }

            this.LogDebug("Could not parse LOGON_USER.");
            return null;
        }
        public override IEnumerable<IUserDirectoryUser> GetGroupMembers(string groupName)
        {
            return Enumerable.Empty<ActiveDirectoryUser>();
        }

        private static string EscapeFilter(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            // This runs after Escape, so "a,b(" first becomes "a\,b(" and then "a\,b\28".
            // Parentheses and NUL are replaced with filter hex escapes.
            return s.Replace("(", @"\28").Replace(")", @"\29").Replace("\0", @"\00");
        }

        /// <summary>
        /// Searches the catalog chosen for the parsed domain and returns a principal for the first
        /// result whose identity can be read. The out value is the search result behind the
        /// returned principal, and null when nothing is found or the name does not parse.
        /// </summary>
        private IUserDirectoryPrincipal TryGetPrincipalInternal(string category, string principalName, out SearchResult searchResult)
        {
            var domainId = DomainId.Parse(principalName);
            if (domainId != null)
            {
                string principalCategory;
                if (string.IsNullOrEmpty(category))
                    principalCategory = "(|(objectCategory=user)(objectCategory=group))";
                else
                    principalCategory = "(objectCategory=" + category + ")";

                // The full parsed name is compared with userPrincipalName, and the bare id is
                // compared with sAMAccountName and name.
                var filter = string.Format(
                    "(&{0}(|(userPrincipalName={1})(sAMAccountName={2})(name={2})))",
                    principalCategory,
                    EscapeFilter(Escape(domainId.ToString())),
                    EscapeFilter(Escape(domainId.Id))
                );

                // With no category, both flags are false, and user or group is then decided for
                // each result from its objectCategory.
                bool isUser = string.Equals(category, "user", StringComparison.OrdinalIgnoreCase);
                bool isGroup = string.Equals(category, "group", StringComparison.OrdinalIgnoreCase);

                using (var searcher = this.CreateSearcher(domainId.Domain))
                {
                    searcher.Filter = filter;

                    // Any return inside this loop still disposes the result collection and the
                    // searcher, because both are in using blocks.
                    using (var results = searcher.FindAll())
                    foreach (SearchResult sr in results)
                    {
                        var resultId = DomainId.GetFromSearchResult(sr);
                        if (resultId != null)
                        {
                            searchResult = sr;
                            bool isPerson;
                            if (isUser || isGroup)
                            {
                                isPerson = isUser;
                            }
                            else
                            {
                                var objectCategory = GetSearchResultPropertyValue(sr, "objectCategory");
                                if (objectCategory == null)
                                    continue;
                                // Any objectCategory DN that contains "CN=Person", ignoring case,
                                // counts as a user; everything else becomes a group.
                                isPerson = objectCategory.IndexOf("CN=Person", StringComparison.OrdinalIgnoreCase) >= 0;
                            }

                            // When the identity read from the result differs from the one
                            // requested, the principal is still returned, but built from the
                            // requested name.
                            if (resultId.Equals(domainId))
                            {
                                if (isPerson)
                                {
                                    return new ActiveDirectoryUser(resultId, sr, this);
                                }
                                else
                                {
                                    return new ActiveDirectoryGroup(resultId, this);
                                }
                            }
                            else
                            {
                                if (isPerson)
                                    return new ActiveDirectoryUser(domainId, sr, this);
                                else
                                    return new ActiveDirectoryGroup(domainId, this);
                            }
                        }
                    }
                }
            }

            searchResult = null;
            return null;
        }
        /// <summary>
        /// This is a lazy iterator, so no directory query runs until a caller enumerates it, and
        /// searchers stay open while enumeration is paused. A null or empty term yields nothing.
        /// </summary>
        private IEnumerable<IUserDirectoryPrincipal> FindPrincipalsInternal(string category, string searchTerm)
        {
            if (string.IsNullOrEmpty(searchTerm))
                yield break;

            string principalCategory;
            if (string.IsNullOrEmpty(category))
                principalCategory = "(|(objectCategory=user)(objectCategory=group))";
            else
                principalCategory = "(objectCategory=" + category + ")";

            // A trailing * makes each attribute a prefix match. For example, the term "jo" matches
            // userPrincipalName, sAMAccountName, name or displayName values that start with "jo".
            var filter = string.Format(
                "(&{0}(|(userPrincipalName={1}*)(sAMAccountName={1}*)(name={1}*)(displayName={1}*)))",
                principalCategory,
                EscapeFilter(Escape(searchTerm))
            );

            bool isUser = string.Equals(category, "user", StringComparison.OrdinalIgnoreCase);
            bool isGroup = string.Equals(category, "group", StringComparison.OrdinalIgnoreCase);

            // With no domain given, this is the global catalog of the current forest, searched
            // before any trusted domain.
            using (var searcher = this.CreateSearcher())
            {
                searcher.Filter = filter;

                foreach (SearchResult sr in searcher.FindAll())
                {
                    var domainId = DomainId.GetFromSearchResultEx(sr);
                    if (domainId != null)
                    {

                        bool isPerson;
                        if (isUser || isGroup)
                        {
                            isPerson = isUser;
                        }
                        else
                        {
                            var objectCategory = GetSearchResultPropertyValue(sr, "objectCategory");
                            if (objectCategory == null)
                                continue;

                            isPerson = objectCategory.IndexOf("CN=Person", StringComparison.OrdinalIgnoreCase) >= 0;
                        }

                        if (isPerson)
                            yield return new ActiveDirectoryUser(domainId, sr, this);
                        else
                            yield return new ActiveDirectoryGroup(domainId, this);
                    }
                }
            }

            // The first pass through this loop triggers the one-time trust enumeration. Each
            // trusted domain is then searched with the same filter.
            foreach (string domainName in this.trustedDomains.Value)
            {
                using (var searcher = this.CreateSearcher(domainName))
                {
                    searcher.Filter = filter;
                    foreach (SearchResult sr in searcher.FindAll())
                    {
                        var domainId = DomainId.GetFromSearchResultEx(sr);
                        if (domainId != null)
                        {
                            bool isPerson;
                            if (isUser || isGroup)
                            {
                                isPerson = isUser;
                            }
                            else
                            {
                                var objectCategory = GetSearchResultPropertyValue(sr, "objectCategory");
                                if (objectCategory == null)
                                    continue;
                                isPerson = objectCategory.IndexOf("CN=Person", StringComparison.OrdinalIgnoreCase) >= 0;
                            }

                            if (isPerson)
                                yield return new ActiveDirectoryUser(domainId, sr, this);
                            else
                                yield return new ActiveDirectoryGroup(domainId, this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds to groupList each group named in the principal's memberof values. Every group is
        /// given the same domain as the principal.
        /// </summary>
        private void GetParentGroups(DomainId domainId, HashSet<DomainId> groupList, bool recurse)
        {
            var filter = string.Format(
                "(&(|(objectCategory=user)(objectCategory=group))(|(userPrincipalName={0})(sAMAccountName={1})(name={1})))",
                EscapeFilter(Escape(domainId.ToString())),
                EscapeFilter(Escape(domainId.Id))
            );

            try
            {
                using (var searcher = this.CreateSearcher(domainId))
                {
                    searcher.Filter = filter;

                    var sr = searcher.FindOne();
                    if (sr == null)
                        return;

                    foreach (var groupName in this.ExtractGroups(sr))
                    {
                        var group = new DomainId(domainId.Domain, groupName);
                        // Add returns false for a group that is already in the set, which stops
                        // the recursion from looping on groups that contain each other.
                        if (groupList.Add(group) && recurse)
                            GetParentGroups(group, groupList, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so groupList keeps whatever was added
                // before the error.
                this.LogWarning("Failed to get active directory groups: " + ex.Message);
            }
        }
        /// <summary>
        /// Picks the catalog to search. With no domain, it uses the current forest. A domain that
        /// resolves to AdditionalDomainName gets the configured credentials. Any other domain binds
        /// without explicit credentials.
        /// </summary>
        private DirectorySearcher CreateSearcher(string domain = null)
        {
            if (string.IsNullOrEmpty(domain))
                return new DirectorySearcher(new DirectoryEntry("GC://" + Forest.GetCurrentForest().Name));
            else if (string.Equals(this.GetDomainFullName(domain), this.AdditionalDomainName, StringComparison.OrdinalIgnoreCase))
                return new DirectorySearcher(new DirectoryEntry("GC://" + this.AdditionalDomainName, this.AdditionalDomainUserName, this.AdditionalDomainPassword));

            string ldapDomain = this.GetNetbiosDomainName(domain);
            // If the name resolves to a NetBIOS name, it was already a DNS name and is used as is.
            // Otherwise it is treated as a NetBIOS name and turned into its DNS root, and if that
            // also fails the original name is used.
            if (!string.IsNullOrEmpty(ldapDomain))
            {
                ldapDomain = domain;
            }
            else
            {
                ldapDomain = this.GetFqdnFromNetBiosName(domain);
                if (string.IsNullOrEmpty(ldapDomain))
                {
                    ldapDomain = domain;
                }
            }
            return new DirectorySearcher(new DirectoryEntry("GC://" + ldapDomain));
        }
        private string GetFqdnFromNetBiosName(string netBiosName)
        {
            var domainFqdn = string.Empty;
            // The partitions container sits under the forest's configuration naming context, which
            // is read from the forest's RootDSE.
            string configurationNamingContext = new DirectoryEntry(string.Format("LDAP://{0}/RootDSE", Forest.GetCurrentForest().Name)).Properties["configurationNamingContext"][0].ToString();
            DirectorySearcher searcher = new DirectorySearcher(new DirectoryEntry("LDAP://cn=Partitions," + configurationNamingContext))
            {
                SearchScope = SearchScope.OneLevel
            };
            searcher.PropertiesToLoad.Add("dnsRoot");
            // Searches one level under the partitions container for the cross-reference entry with
            // this NetBIOS name, and returns its dnsRoot, or an empty string when no entry is
            // found.
            searcher.Filter = string.Format("(&(objectcategory=Crossref)(nETBIOSName={0}))", EscapeFilter(netBiosName));
            var sr = searcher.FindOne();
            if (sr != null)
            {
                domainFqdn = sr.Properties["dnsRoot"][0].ToString();
            }
            return domainFqdn;
        }
        private string GetNetbiosDomainName(string dnsDomainName)
        {
            string domain = string.Empty;
            // Same lookup in the opposite direction: it finds the cross-reference entry whose
            // dnsRoot equals the given DNS name and returns its netbiosname, or an empty string.
            string configurationNamingContext = new DirectoryEntry(string.Format("LDAP://{0}/RootDSE", dnsDomainName)).Properties["configurationNamingContext"][0].ToString();
            DirectorySearcher searcher = new DirectorySearcher(new DirectoryEntry("LDAP://cn=Partitions," + configurationNamingContext))
            {
                SearchScope = SearchScope.OneLevel
            };
            searcher.PropertiesToLoad.Add("netbiosname");
            searcher.Filter = string.Format("(&(objectcategory=Crossref)(dnsRoot={0})(netBIOSName=*))", EscapeFilter(dnsDomainName));
            var sr = searcher.FindOne();
            if (sr != null)
            {
                domain = sr.Properties["netbiosname"][0].ToString();
            }
            return domain;
        }
        private string GetDomainFullName(string friendlyName)
        {
            try
            {
                // Resolves the name through the directory with the extra domain's credentials, so
                // a short or friendly name can be matched to AdditionalDomainName.
                return Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, friendlyName, this.AdditionalDomainUserName, this.AdditionalDomainPassword)).Name;
            }
            catch (Exception ex)
            {
                this.LogWarning("Failed getting FQDN from friendly name: " + ex.Message);
                // On failure, the name is returned unchanged, so CreateSearcher then compares the
                // raw name with AdditionalDomainName.
                return friendlyName;
            }
        }
        private DirectorySearcher CreateSearcher(DomainId scope)
        {
            return this.CreateSearcher(scope != null ? scope.Domain : null);
        }

        public HashSet<string> GetTrustedDomains()
        {
            var domainList = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            try
            {
                using (Forest f = Forest.GetCurrentForest())
                {
                    this.LogDebug("Current forest is: " + f.Name);
                    var relations = f.GetAllTrustRelationships();
                    foreach (TrustRelationshipInformation tr in relations)
                    {
                        this.LogDebug(string.Format("Trust relationship found, source: {0}, target: {1}, type: {2}, direction: {3} ", tr.SourceName, tr.TargetName, tr.TrustType, tr.TrustDirection));
                        // Only trusts that are outbound-only are skipped, so inbound and
                        // bidirectional trusts are both added, using their target name.
                        if (tr.TrustDirection != TrustDirection.Outbound)
                        {
                            domainList.Add(tr.TargetName);
                        }
                        else
                        {
                            this.LogDebug("Trust direction was Outbound, ignoring.");
                        }
                    }

                    if (relations.Count == 0)
                    {
                        this.LogDebug("No trust relationships found.");
                    }
                }

                // The extra configured domain is always searched when a name is set, even if no
                // trust to it was found.
                if (!string.IsNullOrWhiteSpace(this.AdditionalDomainName))
                {
                    domainList.Add(this.AdditionalDomainName);
                }
            }
            catch (Exception ex)
            {
                // If the forest cannot be read, the error is logged and the set is returned as it
                // stands.
                this.LogWarning(ex.ToString());
            }

            return domainList;
        }

        private sealed class ActiveDirectoryUser : IUserDirectoryUser
        {
            /// <summary>
            /// This becomes true after the first recursive group search, after which groups holds
            /// the full nested set rather than only the direct groups.
            /// </summary>
            private bool expanded;
            private MultiDomainActiveDirectory directory;
            private HashSet<DomainId> groups = new HashSet<DomainId>();
            public ActiveDirectoryUser(DomainId domainId, SearchResult result, MultiDomainActiveDirectory directory)
            {
                this.UserName = domainId.Id;
                this.Domain = domainId.Domain;
                this.DisplayName = AH.NullIf(GetSearchResultPropertyValue(result, "displayName"), string.Empty) ?? this.UserName;
                this.EmailAddress = GetSearchResultPropertyValue(result, "mail");
                // Each user built here, including every search result, costs one extra directory
                // search for its direct groups.
                directory.GetParentGroups(domainId, this.groups, false);
                this.directory = directory;
            }
            public string UserName { get; private set; }
            public string Domain { get; private set; }
            public string PrincipalName
            {
                get { return this.UserName + "@" + this.Domain; }
            }
            public string SAMAccountName
            {
                get { return this.Domain + @"\" + this.UserName; }
            }
            string IUserDirectoryPrincipal.Name => this.PrincipalName;
            public string EmailAddress { get; private set; }
            public string DisplayName { get; private set; }
            public bool IsMemberOfGroup(string groupName)
            {
                // A group name that does not parse is taken to belong to the user's own domain.
                var domainId = DomainId.Parse(groupName);
                if (domainId == null)
                    domainId = new DomainId(this.Domain, groupName);

                if (this.groups.Contains(domainId))
                    return true;

                // Only the first miss triggers the recursive search, and it replaces the cached
                // set. Later misses return false without querying the directory again.
                if (!this.expanded)
                {
                    var groups = new HashSet<DomainId>();
                    this.directory.GetParentGroups(new DomainId(this.Domain, this.UserName), groups, true);
                    this.groups = groups;
                    this.expanded = true;
                    return groups.Contains(domainId);
                }

                return false;
            }
            public bool Equals(ActiveDirectoryUser other)
            {
                if (this == other) return true;
                if (other == null) return false;

                // Domain and user name are compared ignoring case, and GetHashCode uses the same
                // comparer, so users that are equal always hash alike.
                return
                    string.Equals(this.Domain, other.Domain, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(this.UserName, other.UserName, StringComparison.OrdinalIgnoreCase);
            }
            public bool Equals(IUserDirectoryUser other)
            {
                // A user of any other implementing type is never equal to this one, because the
                // cast gives null.
                return this.Equals(other as ActiveDirectoryUser);
            }
            public bool Equals(IUserDirectoryPrincipal other)
            {
                return this.Equals(other as ActiveDirectoryUser);
            }
            public override bool Equals(object obj)
            {
                return this.Equals(obj as ActiveDirectoryUser);
            }
            public override int GetHashCode()
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(this.Domain) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(this.UserName);
            }
            public override string ToString()
            {
                return this.PrincipalName;
            }
        }
        /// <summary>
        /// A group only keeps its name, its domain and the directory, and no search result is
        /// stored.
        /// </summary>
        private sealed class ActiveDirectoryGroup : IUserDirectoryGroup
        {
            private MultiDomainActiveDirectory directory;
            public ActiveDirectoryGroup(DomainId domainId, MultiDomainActiveDirectory directory)
            {
                this.GroupName = domainId.Id;
                this.Domain = domainId.Domain;
                this.directory = directory;
            }
            public string GroupName { get; private set; }
            public string Domain { get; private set; }
            /// <summary>
            /// Name includes the domain, while DisplayName and ToString give the bare group name
            /// only.
            /// </summary>
            string IUserDirectoryPrincipal.Name => this.GroupName + "@" + this.Domain;
            string IUserDirectoryPrincipal.DisplayName => this.GroupName;
            public bool IsMemberOfGroup(string groupName)
            {
                throw new NotSupportedException();
            }
            public bool Equals(ActiveDirectoryGroup other)
            {
                if (this == other) return true;
                if (other == null) return false;

                return
                    string.Equals(this.Domain, other.Domain, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(this.GroupName, other.GroupName, StringComparison.OrdinalIgnoreCase);
            }
            public bool Equals(IUserDirectoryGroup other)
            {
                return this.Equals(other as ActiveDirectoryGroup);
            }
            public bool Equals(IUserDirectoryPrincipal other)
            {
                return this.Equals(other as ActiveDirectoryGroup);
            }
            public override bool Equals(object obj)
            {
                return this.Equals(obj as ActiveDirectoryGroup);
            }
            public override int GetHashCode()
            {
                // This combines case-insensitive hashes of both parts, in the same way as the user
                // type.
                return StringComparer.OrdinalIgnoreCase.GetHashCode(this.Domain) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(this.GroupName);
            }
            public override string ToString()
            {
                return this.GroupName;
            }
        }
    }
}

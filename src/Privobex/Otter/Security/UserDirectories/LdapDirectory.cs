/*
 * Reads users and groups from an LDAP or Active Directory store through DirectorySearcher.
 * Attribute names and base filters are persisted settings. Most searches go through
 * CreateUserSearcher or CreateGroupSearcher, which AND the caller's filter with the matching base
 * filter and root the search at SearchRootPath when one is set. Each found user becomes an
 * LdapUser holding its direct groups. On a membership miss, LdapUser asks this directory for the
 * full chain of parent groups once. GetGroupMembers instead walks group members downward with its
 * own searchers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices;
using System.Linq;
using Inedo.Documentation;
using Privobex.Extensibility.UserDirectories;
using Inedo.Serialization;
using DirectoryEntry = MonoDirectoryServices.DirectoryEntry;
using DirectorySearcher = MonoDirectoryServices.DirectorySearcher;

namespace Privobex.Otter.Security.UserDirectories
{
    [DisplayName("LDAP or Single Domain Active Directory (Legacy)")]
    [Description("ProGet will use the user and group information of a single domain or a generic LDAP directory.")]
    public sealed class LdapDirectory : LdapDirectoryBase
    {
        /// <summary>
        /// Also read as the group-name attribute when TryGetGroup and FindGroups build group
        /// results.
        /// </summary>
        [Persistent]
        public string UserNamePropertyName { get; set; } = "sAMAccountName";
        [Persistent]
        public string GroupNamePropertyName { get; set; } = "name";
        [Persistent]
        public string DisplayNamePropertyName { get; set; } = "displayName";
        [Persistent]
        public string EmailAddressPropertyName { get; set; } = "mail";
        [Persistent]
        public string GroupNamesPropertyName { get; set; } = "memberof";
        /// <summary>
        /// Null or empty leaves the searcher's default root in place.
        /// </summary>
        [Persistent]
        public string SearchRootPath { get; set; }
        /// <summary>
        /// ANDed with every filter built through CreateUserSearcher.
        /// </summary>
        [Persistent]
        public string UsersFilterBase { get; set; } = "(objectCategory=user)";
        [Persistent]
        public string GroupsFilterBase { get; set; } = "(objectCategory=group)";

        public override RichDescription GetDescription()
        {
            return new RichDescription(
                new UnprocessedText("LDAP")
            );
        }

        public override IUserDirectoryUser TryGetUser(string userName)
        {
            if (string.IsNullOrEmpty(userName))
                throw new ArgumentNullException(nameof(userName));

            // With the default settings, user name "jdoe" becomes
            // "(&(sAMAccountName=jdoe)(objectCategory=user))".
            using (var search = this.CreateUserSearcher("(" + this.UserNamePropertyName + "=" + Escape(userName) + ")"))
            {
                // look for user with user name in LDAP
                var directoryEntry = search.FindOne();
                if (directoryEntry == null)
                    return null;

                return this.CreateUserFromSearchResult(directoryEntry);
            }
        }
        public override IUserDirectoryUser TryGetAndValidateUser(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName))
                throw new ArgumentNullException(nameof(userName));

            // The escaped name is used both as the bind name and in the filter. A failed bind
            // shows up as an exception from FindOne rather than as a null result.
            userName = Escape(userName);
            using (var entry = new DirectoryEntry(AH.NullIf(this.SearchRootPath, string.Empty), userName, password))
            using (var search = new DirectorySearcher(entry, this.UserNamePropertyName + "=" + userName))
            {
                try
                {
                    // look for user with user name in LDAP
                    var directoryEntry = search.FindOne();
                    if (directoryEntry == null)
                        return null;

                    return this.CreateUserFromSearchResult(directoryEntry);
                }
                catch (Exception ex) when (ex is DirectoryServicesCOMException || ex.GetType().FullName == "Novell.Directory.Ldap.LdapException")
                {
                    // invalid credentials
                    return null;
                }
            }
        }
        public override IUserDirectoryGroup TryGetGroup(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
                throw new ArgumentNullException(nameof(groupName));

            groupName = Escape(groupName);
            var filter = string.Format("(CN={0})", groupName);

            // CreateGroupSearcher ANDs the filter with GroupsFilterBase, but the Filter assignment
            // below replaces that with the bare CN filter.
            using (DirectorySearcher search = this.CreateGroupSearcher(filter))
            {
                if (!string.IsNullOrEmpty(this.SearchRootPath))
                {
                    search.SearchRoot = new DirectoryEntry(this.SearchRootPath);
                }
                search.Filter = filter;

                var group = search.FindOne();               
                if (group == null  || group.Properties[this.UserNamePropertyName].Count == 0)
                    return null;

                // Only the first value of the user-name attribute is used as the group's name.
                return new BasicGroupInfo(group.Properties[this.UserNamePropertyName][0].ToString());
            }
        }
        public override IEnumerable<IUserDirectoryUser> FindUsers(string searchTerm)
        {
            // An empty term returns no users, so unlike the built-in directory there is no
            // list-all case.
            if (string.IsNullOrEmpty(searchTerm))
                return Enumerable.Empty<IUserDirectoryUser>();

            searchTerm = Escape(searchTerm);

            // Builds prefix matches on mail, display name and user name. Term "jo" with the
            // defaults gives "(|(mail=jo*)(|(displayName=jo*)(sAMAccountName=jo*)))", which
            // CreateUserSearcher then ANDs with the user base filter.
            var filter = string.Format("({0}={1}*)", this.UserNamePropertyName, searchTerm);
            filter = string.Format("(|({0}={1}*){2})", this.DisplayNamePropertyName, searchTerm, filter);
            filter = string.Format("(|({0}={1}*){2})", this.EmailAddressPropertyName, searchTerm, filter);
            // Results are copied into a list before the searcher is disposed, so the returned
            // sequence does not depend on the search.
            var results = new List<LdapUser>();
            using (var search = this.CreateUserSearcher(filter))
            {
                foreach (SearchResult result in search.FindAll())
                {
                    results.Add(this.CreateUserFromSearchResult(result));
                }
            }
            return results;
        }
        public override IEnumerable<IUserDirectoryGroup> FindGroups(string searchTerm)
        {
            if (string.IsNullOrWhiteSpace(searchTerm))
                return Enumerable.Empty<IUserDirectoryGroup>();

            searchTerm = Escape(searchTerm);
            var filter = string.Format("(CN={0}*)", searchTerm);

            var results = new List<IUserDirectoryGroup>();
            using (var search = this.CreateGroupSearcher(filter))
            {
                foreach (SearchResult result in search.FindAll())
                {
                    // Groups without the user-name attribute are skipped instead of producing an
                    // unnamed entry.
                    if(result.Properties[this.UserNamePropertyName].Count > 0)
                        results.Add(new BasicGroupInfo(result.Properties[this.UserNamePropertyName][0].ToString()));
                }
            }
            return results;
        }
        public override IUserDirectoryUser TryParseLogonUser(string logonUser)
        {
            if (string.IsNullOrEmpty(logonUser))
                throw new ArgumentNullException(nameof(logonUser));

            // "DOM\jdoe" and "jdoe@dom" both look up "jdoe"; the domain part is discarded.
            var domainId = DomainId.Parse(logonUser);
            if (domainId != null)
                return this.TryGetUser(domainId.Id);

            return null;
        }
        public override IEnumerable<IUserDirectoryUser> GetGroupMembers(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
                throw new ArgumentNullException(nameof(groupName));

            return this.GetGroupMembersInternal(groupName);
        }

        /// <summary>
        /// Walks group membership with an explicit stack. Each group is expanded once, which stops
        /// cycles, and each user is added once. Every member is pushed by its samaccountname and
        /// classified only when popped. These searchers are built directly, so SearchRootPath and
        /// the configured base filters do not apply.
        /// </summary>
        private IEnumerable<IUserDirectoryUser> GetGroupMembersInternal(string samAccountName)
        {
            var allUsers = new List<IUserDirectoryUser>();
            var groupsToDo = new Stack<string>();
            var foundUsers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var foundGroups = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            groupsToDo.Push(samAccountName);

            int iterations = 10000;

            while (groupsToDo.Count > 0)
            {
                // The counter drops on every pop, so the 10000th pop throws and at most 9999 names
                // are processed.
                if (--iterations == 0)
                    throw new InvalidOperationException("10000 users and groups were iterated attempting to get LDAP group members.");

                string g = groupsToDo.Pop();
                if (string.IsNullOrEmpty(g))
                    continue;

                using (var dirSearcher = new DirectorySearcher("(&(|(objectCategory=user)(objectCategory=group))(samAccountName=" + Escape(g) + "))"))
                {
                    var result = dirSearcher.FindOne();

                    if (result == null)
                        continue;

                    // objectclass holds several values, and the entry counts as a group if any of
                    // them is "group".
                    if (result.Properties["objectclass"].Contains("group"))
                    {
                        if (foundGroups.Contains(g) || !result.Properties.Contains("member"))
                            continue;

                        // new group, recursively find users
                        foundGroups.Add(g);
                        foreach (var memberDn in result.Properties["member"])
                        {
                            // Each member DN is bound on its own to read its account name; members
                            // without one are not followed.
                            using (var entry = new DirectoryEntry("LDAP://" + memberDn.ToString()))
                            {
                                if(entry.Properties.Contains("samaccountname"))
                                {
                                    string foundUser = entry.Properties["samaccountname"].Value.ToString();
                                    groupsToDo.Push(foundUser);
                                }
                            }
                        }
                    }
                    else
                    {
                        // found a user, not a group
                        if (foundUsers.Add(g))
                            allUsers.Add(this.CreateUserFromSearchResult(result));
                    }
                }
            }

            // Returns a projection, so the sequence handed out is not the list itself.
            return allUsers.Select(u => u);
        }
        /// <summary>
        /// Adds the user's direct groups to groupList. When recurse is set, it also adds every
        /// ancestor group. Set.Add returning false for names already present stops cycles and
        /// repeated lookups.
        /// </summary>
        private void GetParentGroupsOfUser(string userName, HashSet<string> groupList, bool recurse)
        {
            string escapedUserName = Escape(userName);
            using (var search = this.CreateUserSearcher(string.Format("({0}={1})", this.UserNamePropertyName, escapedUserName)))
            {
                var result = search.FindOne();
                if (result == null)
                    return;

                var groups = this.ExtractGroups(result);
                foreach (var groupName in groups)
                {
                    if (groupList.Add(groupName) && recurse)
                    {
                        this.GetParentGroupsOfGroup(groupName, groupList, true);
                    }
                }
            }
        }
        /// <summary>
        /// The userName parameter holds a group name here and is matched against
        /// GroupNamePropertyName.
        /// </summary>
        private void GetParentGroupsOfGroup(string userName, HashSet<string> groupList, bool recurse)
        {
            string escapedUserName = Escape(userName);
            using (var search = this.CreateGroupSearcher(string.Format("({0}={1})", this.GroupNamePropertyName, escapedUserName)))
            {
                var result = search.FindOne();
                if (result == null)
                    return;

                var memberOf = this.ExtractGroups(result);
                foreach (var groupName in memberOf)
                {
                    if (groupList.Add(groupName) && recurse)
                    {
                        // include parents of parents, recursively
                        this.GetParentGroupsOfGroup(groupName, groupList, true);
                    }
                }
            }
        }
        private DirectorySearcher CreateSearcher()
        {
            // Results are sorted by the "name" attribute, and only the four configured attributes
            // are loaded.
            var search = new DirectorySearcher
            {
                Sort = new SortOption("name", SortDirection.Ascending)
            };
            search.PropertiesToLoad.Add(this.UserNamePropertyName);
            search.PropertiesToLoad.Add(this.DisplayNamePropertyName);
            search.PropertiesToLoad.Add(this.EmailAddressPropertyName);
            search.PropertiesToLoad.Add(this.GroupNamesPropertyName);
            if (!string.IsNullOrWhiteSpace(this.SearchRootPath))
            {
                search.SearchRoot = new DirectoryEntry(this.SearchRootPath);
            }

            return search;
        }
        private DirectorySearcher CreateUserSearcher(string filter = null)
        {
            if (string.IsNullOrEmpty(filter))
            {
                filter = this.UsersFilterBase;
            }
            else
            {
                // For filter "(CN=x)" and the defaults, the result is
                // "(&(CN=x)(objectCategory=user))".
                filter = string.Format("(&{0}{1})", filter, this.UsersFilterBase);
            }

            var search = this.CreateSearcher();
            search.Filter = filter;
            return search;
        }
        private DirectorySearcher CreateGroupSearcher(string filter = null)
        {
            if (string.IsNullOrEmpty(filter))
            {
                filter = this.GroupsFilterBase;
            }
            else
            {
                filter = string.Format("(&{0}{1})", filter, this.GroupsFilterBase);
            }

            var search = this.CreateSearcher();
            search.Filter = filter;
            return search;
        }

        private LdapUser CreateUserFromSearchResult(SearchResult sr)
        {
            var userName = LdapDirectoryBase.GetSearchResultPropertyValue(sr, this.UserNamePropertyName);
            var displayName = LdapDirectoryBase.GetSearchResultPropertyValue(sr, this.DisplayNamePropertyName);
            var emailAddress = LdapDirectoryBase.GetSearchResultPropertyValue(sr, this.EmailAddressPropertyName);
            var groups = this.ExtractGroups(sr);
            // The group set is passed to LdapUser as-is and becomes its initial membership list.
            return new LdapUser(userName, displayName, emailAddress, groups, this);
        }

        /// <summary>
        /// Answers membership from the direct groups of the search result. On the first miss it
        /// replaces them once with the full recursive parent-group set; later misses return false
        /// without querying again.
        /// </summary>
        private sealed class LdapUser : BasicUserInfo
        {
            private HashSet<string> groups;
            private bool expanded = false;
            private LdapDirectory directory;
            public LdapUser(string name, string displayName, string emailAddress, HashSet<string> groups, LdapDirectory directory)
                : base(name, displayName, emailAddress)
            {
                this.groups = groups;
                this.directory = directory;

            }

            public override bool IsMemberOfGroup(string groupName)
            {
                if (this.groups.Contains(groupName))
                    return true;

                if (!this.expanded)
                {
                    // The new set is rebuilt from a fresh user lookup that includes direct groups,
                    // so replacing the old set loses nothing it held.
                    var groups = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    this.directory.GetParentGroupsOfUser(this.Name, groups, true);
                    this.groups = groups;
                    this.expanded = true;

                    return groups.Contains(groupName);
                }

                return false;
            }
        }
    }
}

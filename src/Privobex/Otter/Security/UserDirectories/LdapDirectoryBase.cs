/*
 * Provides the LDAP helpers shared by directory implementations: escaping and unescaping of
 * distinguished-name values, reading a single attribute from a search result, and collecting group
 * names from a result's memberof values. Derived classes supply the user and group lookups, and
 * the combined principal lookup and search here are built on top of them, so they depend on those
 * overrides.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Text.RegularExpressions;
using Inedo.Diagnostics;
using Inedo.Documentation;
using Privobex.Extensibility.UserDirectories;

namespace Privobex.Otter.Security.UserDirectories
{
    public abstract class LdapDirectoryBase : UserDirectory
    {
        /// <summary>
        /// Matches one character that must be backslash-escaped inside a distinguished-name value;
        /// Escape uses it to prefix each match with a backslash.
        /// </summary>
        private static readonly LazyRegex LdapEscapeRegex = new LazyRegex(@"[,\\#+<>;""=]", RegexOptions.Compiled);
        /// <summary>
        /// Captures the character after a backslash so that Unescape can drop the backslash and
        /// keep only the character.
        /// </summary>
        private static readonly LazyRegex LdapUnescapeRegex = new LazyRegex(@"\\([,\\#+<>;""=])", RegexOptions.Compiled);
        /// <summary>
        /// Matches only commas with no backslash before them, so an escaped comma inside a name
        /// does not split the name.
        /// </summary>
        private static readonly LazyRegex LdapSplitRegex = new LazyRegex(@"(?<!\\),", RegexOptions.Compiled);

        public abstract override IUserDirectoryUser TryGetUser(string userName);
        public abstract override IUserDirectoryGroup TryGetGroup(string groupName);
        public abstract override IEnumerable<IUserDirectoryUser> FindUsers(string searchTerm);
        public abstract override IEnumerable<IUserDirectoryGroup> FindGroups(string searchTerm);

        protected LdapDirectoryBase()
        {
        }

        [Obsolete("Please use TryGetUser and TryGetGroup instead")]
        public override IUserDirectoryPrincipal TryGetPrincipal(string principalName)
        {
            // An empty name is rejected the same way as null. Otherwise the user is looked up
            // first, and a group is tried only when no user matches.
            if (string.IsNullOrEmpty(principalName)) throw new ArgumentNullException(nameof(principalName));

            IUserDirectoryUser user = this.TryGetUser(principalName);
            if (user != null)
                return user;
            return this.TryGetGroup(principalName);
        }
        public override IEnumerable<IUserDirectoryPrincipal> FindPrincipals(string searchTerm)
        {
            // Users come before groups, and neither search runs until the combined sequence is
            // enumerated.
            return this.FindUsers(searchTerm).AsEnumerable<IUserDirectoryPrincipal>().Concat(this.FindGroups(searchTerm));
        }

        protected static string Escape(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            // For example, "a,b" becomes "a\,b".
            return LdapEscapeRegex.Replace(s, @"\$0");
        }
        protected static string Unescape(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            // For example, "a\,b" becomes "a,b".
            return LdapUnescapeRegex.Replace(s, "$1");
        }
        /// <summary>
        /// A result with no memberof attribute gives an empty set that ignores case, so callers
        /// never get null.
        /// </summary>
        protected HashSet<string> ExtractGroups(SearchResult result)
        {
            if (result == null || result.Properties.Contains("memberof") == false)
                return new HashSet<string>(new string[0], StringComparer.OrdinalIgnoreCase);

            var groupNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var member in result.Properties["memberof"])
            {
                string value = member.ToString();

                // For example, "CN=Dev\,Ops,OU=Groups,DC=corp" splits into "CN=Dev\,Ops",
                // "OU=Groups" and "DC=corp", and only the first is kept, as "Dev,Ops". Every CN
                // component of a value is added, not only the leading one.
                foreach (var rdn in LdapSplitRegex.Split(value))
                {
                    // If a part has no '=', rdnParts[1] does not exist; the check on rdnParts[0] only
                    // passes for parts that do contain one.
                    var rdnParts = rdn.Split('=');
                    // The key is compared with ordinal equality, so it must be the uppercase "CN".
                    if (rdnParts[0] == "CN")
                    {
                        string groupName = Unescape(rdnParts[1]);
                        groupNames.Add(groupName);
                    }
                }
            }
            return groupNames;
        }

        internal static string GetSearchResultPropertyValue(SearchResult sr, string propertyName)
        {
            var property = sr.Properties[propertyName];
            // An absent attribute gives an empty string, never null (Mono gives no collection for it).
            if (property == null || property.Count == 0)
                return string.Empty;

            return property[0].ToString();
        }
    }
}

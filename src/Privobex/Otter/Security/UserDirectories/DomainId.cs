/*
 * Identifies a directory principal by an account id plus a domain, compared without regard to
 * case. Instances come either from an LDAP search result or from parsing "id@domain" or
 * "DOMAIN\id" text. Equals and GetHashCode both use case-insensitive ordinal rules, so instances
 * work as dictionary or set keys.
 */
using System;
using System.DirectoryServices;
using System.Linq;

namespace Privobex.Otter.Security.UserDirectories
{
    public sealed class DomainId : IEquatable<DomainId>
    {
        public DomainId(string domain, string id)
        {
            // Only the id is required; a null domain is allowed and handled in GetHashCode.
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException(nameof(id));

            this.Domain = domain;
            this.Id = id;
        }


        public string Domain { get; }
        public string Id { get; }


        /// <summary>
        /// Prefers userPrincipalName, then sAMAccountName, then name for the id, and takes the
        /// domain from the UPN or else from the DC parts of the entry path. A result lacking either
        /// id or domain yields null.
        /// </summary>
        public static DomainId GetFromSearchResult(SearchResult result)
        {
            string id = null;
            string domain = null;

            var principalName = LdapDirectoryBase.GetSearchResultPropertyValue(result, "userPrincipalName");
            if (!string.IsNullOrWhiteSpace(principalName))
            {
                string[] parts = principalName.Split(new[] { '@' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 0)
                {
                    id = parts[0];
                    if(parts.Length > 1)
                        domain = parts[1];
                }
            }

            if (string.IsNullOrWhiteSpace(id))
            {
                id = LdapDirectoryBase.GetSearchResultPropertyValue(result, "sAMAccountName");
                if (string.IsNullOrWhiteSpace(id))
                    id = LdapDirectoryBase.GetSearchResultPropertyValue(result, "name");
            }

            if (string.IsNullOrWhiteSpace(domain))
            {
                domain = string.Join(".", result.Path.Split(',')
                    .Where(p => p.StartsWith("DC=", StringComparison.OrdinalIgnoreCase))
                    .Select(p => p.Substring("DC=".Length)));
            }

            if (string.IsNullOrWhiteSpace(id) || string.IsNullOrWhiteSpace(domain))
                return null;

            return new DomainId(domain, id);
        }
        /// <summary>
        /// Same as GetFromSearchResult but never reads userPrincipalName, so both id and domain
        /// come from the account name and the path.
        /// </summary>
        public static DomainId GetFromSearchResultEx(SearchResult result)
        {
            var id = LdapDirectoryBase.GetSearchResultPropertyValue(result, "sAMAccountName");
            if (string.IsNullOrWhiteSpace(id))
                id = LdapDirectoryBase.GetSearchResultPropertyValue(result, "name");
            var domain = string.Join(".", result.Path.Split(',')
                .Where(p => p.StartsWith("DC=", StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Substring("DC=".Length)));

            if (string.IsNullOrWhiteSpace(id) || string.IsNullOrWhiteSpace(domain))
                return null;

            return new DomainId(domain, id);
        }

        public static DomainId Parse(string principalName)
        {
            // UPN format
            string[] parts = principalName.Split(new[] { '@' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2)
                return new DomainId(parts[1], parts[0]);

            // NETBIOS format
            parts = principalName.Split(new[] { '\\' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2)
                return new DomainId(parts[0], parts[1]);

            return null;
        }

        public bool Equals(DomainId other)
        {
            if (ReferenceEquals(this, other))
                return true;
            if (other == null)
                return false;

            // Both parts are compared with ordinal case-insensitive rules, so "Corp" and "CORP"
            // are the same domain.
            return string.Equals(this.Domain, other.Domain, StringComparison.OrdinalIgnoreCase)
                && string.Equals(this.Id, other.Id, StringComparison.OrdinalIgnoreCase);
        }
        public override bool Equals(object obj)
        {
            return this.Equals(obj as DomainId);
        }
        public override int GetHashCode()
        {
            // Uses the same case-insensitive comparer as Equals, so equal instances hash alike; a
            // null domain contributes 0.
            return (this.Domain == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(this.Domain))
                ^ StringComparer.OrdinalIgnoreCase.GetHashCode(this.Id);
        }
        public override string ToString()
        {
            // Always renders in id@domain form, even when parsed from "DOMAIN\id".
            return this.Id + "@" + this.Domain;
        }
    }
}

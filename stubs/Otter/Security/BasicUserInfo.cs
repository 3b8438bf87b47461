// Replaces the outside SDK's plain user and group records (Inedo Extensibility.UserDirectories.BasicUserInfo/BasicGroupInfo).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privobex.Extensibility.UserDirectories
{
    /// <summary>
    /// A user known by name, with the names of the groups it belongs to; names compare ignoring case.
    /// </summary>
    public class BasicUserInfo : IUserDirectoryUser
    {
        private readonly HashSet<string> groups;

        public BasicUserInfo(string name, string displayName, string emailAddress, IEnumerable<string> groups = null)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            this.Name = name;
            this.DisplayName = string.IsNullOrEmpty(displayName) ? name : displayName;
            this.EmailAddress = emailAddress;
            this.groups = new HashSet<string>(groups ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
        }

        public string Name { get; }
        public string DisplayName { get; }
        public string EmailAddress { get; }

        public virtual bool IsMemberOfGroup(string groupName) => this.groups.Contains(groupName);

        public bool Equals(IUserDirectoryUser other) => this.Equals((IUserDirectoryPrincipal)other);
        public bool Equals(IUserDirectoryPrincipal other) => other is IUserDirectoryUser && string.Equals(this.Name, other.Name, StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => this.Equals(obj as IUserDirectoryPrincipal);
        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(this.Name);
        public override string ToString() => this.Name;
    }

    /// <summary>
    /// A group known by name only; names compare ignoring case.
    /// </summary>
    public class BasicGroupInfo : IUserDirectoryGroup
    {
        public BasicGroupInfo(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            this.Name = name;
        }

        public string Name { get; }
        public string DisplayName => this.Name;

        /// <summary>Nesting of groups is not known here.</summary>
        public virtual bool IsMemberOfGroup(string groupName) => false;

        public bool Equals(IUserDirectoryGroup other) => this.Equals((IUserDirectoryPrincipal)other);
        public bool Equals(IUserDirectoryPrincipal other) => other is IUserDirectoryGroup && string.Equals(this.Name, other.Name, StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => this.Equals(obj as IUserDirectoryPrincipal);
        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(this.Name);
        public override string ToString() => this.Name;
    }
}

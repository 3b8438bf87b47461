// Replaces the outside SDK's principal interfaces (Inedo Extensibility.UserDirectories.IUserDirectoryUser/Group/Principal).
using System;

namespace Privobex.Extensibility.UserDirectories
{
    public partial interface IUserDirectoryPrincipal : IEquatable<IUserDirectoryPrincipal>
    {
        /// <summary>The name privileges and settings are stored under.</summary>
        string Name { get; }
        string DisplayName { get; }
    }

    public partial interface IUserDirectoryUser : IUserDirectoryPrincipal, IEquatable<IUserDirectoryUser>
    {
        string EmailAddress { get; }
        bool IsMemberOfGroup(string groupName);
    }

    public partial interface IUserDirectoryGroup : IUserDirectoryPrincipal, IEquatable<IUserDirectoryGroup>
    {
        bool IsMemberOfGroup(string groupName);
    }
}

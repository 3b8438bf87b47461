// Replaces the outside SDK's user directory base (Inedo Extensibility.UserDirectories.UserDirectory).
using System;
using System.Collections.Generic;
using Inedo.Diagnostics;
using Inedo.Documentation;

namespace Privobex.Extensibility.UserDirectories
{
    /// <summary>
    /// A source of users and groups: looks them up, searches them and checks a user's password.
    /// </summary>
    public abstract class UserDirectory
    {
        /// <summary>The user of a request nobody has signed in to.</summary>
        public static IUserDirectoryUser AnonymousUser { get; } = new BasicUserInfo("Anonymous", "Anonymous", null);
        /// <summary>The group every user belongs to, the anonymous user included.</summary>
        public static IUserDirectoryGroup EveryoneGroup { get; } = new BasicGroupInfo("Everyone");
        /// <summary>The group every signed-in user belongs to.</summary>
        public static IUserDirectoryGroup AuthenticatedGroup { get; } = new BasicGroupInfo("Authenticated");

        public abstract IUserDirectoryUser TryGetUser(string userName);
        public abstract IUserDirectoryGroup TryGetGroup(string groupName);
        /// <summary>Returns the user when the password is theirs, else null.</summary>
        public abstract IUserDirectoryUser TryGetAndValidateUser(string userName, string password);
        [Obsolete("Please use TryGetUser and TryGetGroup instead")]
        public abstract IUserDirectoryPrincipal TryGetPrincipal(string principalName);
        public abstract IEnumerable<IUserDirectoryUser> FindUsers(string searchTerm);
        public abstract IEnumerable<IUserDirectoryGroup> FindGroups(string searchTerm);
        public abstract IEnumerable<IUserDirectoryPrincipal> FindPrincipals(string searchTerm);
        public abstract IEnumerable<IUserDirectoryUser> GetGroupMembers(string groupName);
        /// <summary>
        /// Maps the name a web server reports for an integrated (Windows) sign-in to a user; a
        /// directory that knows no such names returns null.
        /// </summary>
        public virtual IUserDirectoryUser TryParseLogonUser(string logonUser) => null;
        public abstract RichDescription GetDescription();

        protected void LogDebug(string message) => Logger.Log(MessageLevel.Debug, message);
        protected void LogWarning(string message) => Logger.Log(MessageLevel.Warning, message);
    }
}

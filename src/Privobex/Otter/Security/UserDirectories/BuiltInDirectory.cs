/*
 * Implements a user directory over the application's own user and group tables, with password
 * checks done locally by PBKDF2. SetPassword derives a hash with a fresh random salt and stores
 * both; CheckPassword and TryGetAndValidateUser recompute with the stored salt, so all three must
 * agree on iteration count and hash length. Lookups and searches read Users_GetUser,
 * Users_GetUsers or Users_GetGroups results and wrap rows in BuiltInUser, BasicUserInfo or
 * BasicGroupInfo, interning names so repeated names share one string instance. GetGroupMembers
 * runs one per-user lookup for every stored user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using Privobex.Data;
using Inedo.Diagnostics;
using Inedo.Documentation;
using Privobex.Extensibility.UserDirectories;
using Privobex.Otter.Data;
using Privobex.Otter.Data.Tables;

namespace Privobex.Otter.Security.UserDirectories
{
    [DisplayName("Built-In")]
    [Description("This directory provides access to internally-stored users and groups, and is used by the default Admin account first installed.")]
    public sealed class BuiltInDirectory : UserDirectory
    {
        /// <summary>
        /// Derives a 20-byte PBKDF2 hash from a new random 10-byte salt at 10000 iterations and
        /// stores hash and salt together. Changing any of these numbers without changing the checks
        /// below makes every stored password fail to match.
        /// </summary>
        public static void SetPassword(string userName, string password, bool clearChangePasswordFlag = false, DB.Context db = null)
        {
            // A null context falls back to the default one, so callers only pass a context when
            // they already hold one.
            if (db == null)
                db = DB.Context.Default;
            using (var pbkdf = new Rfc2898DeriveBytes(password, 10, 10000))
            {
                var hash = pbkdf.GetBytes(20);
                // The optional flag is passed through as a YNIndicator cast and defaults to false.
                db.Users_SetPassword(userName, hash, pbkdf.Salt, (YNIndicator)clearChangePasswordFlag);
            }
        }
        /// <summary>
        /// Recomputes the 20-byte hash from the supplied text using the stored salt and the same
        /// 10000 iterations, then returns the comparison against the stored hash bytes.
        /// </summary>
        public static bool CheckPassword(string passwordText, byte[] passwordBytes, byte[] saltBytes)
        {
            using (var pbkdf = new Rfc2898DeriveBytes(passwordText, saltBytes, 10000))
            {
                var computedHash = pbkdf.GetBytes(20);
                return AH.Equals(computedHash, passwordBytes);
            }
        }

        public override RichDescription GetDescription()
        {
            return new RichDescription(
                new UnprocessedText("Built-In")
            );
        }
        public override IUserDirectoryUser TryGetUser(string userName)
        {
            // An empty or null name throws instead of returning null, unlike a name that simply
            // has no row.
            if (string.IsNullOrEmpty(userName))
                throw new ArgumentNullException(nameof(userName));

            // Any failure during the lookup is logged at debug level and returns null, so callers
            // see a failure the same way as a missing user.
            try
            {
                var result = DB.Users_GetUser(userName);
                var user = result.Users.FirstOrDefault();
                if (user == null)
                    return null;

                return new BuiltInUser(user, result.UserGroups);
            }
            catch (Exception ex)
            {
                this.LogDebug("TryGetUser: " + ex.ToString());
                return null;
            }
        }
        public override IUserDirectoryGroup TryGetGroup(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
                throw new ArgumentNullException(nameof(groupName));

            // Loads every group and matches in memory, ignoring case, so "admins" finds "Admins".
            var group = DB.Users_GetGroups().FirstOrDefault(g => string.Equals(g.Group_Name, groupName, StringComparison.OrdinalIgnoreCase));
            if (group == null)
                return null;

            return new BasicGroupInfo(string.Intern(group.Group_Name));
        }
        public override IUserDirectoryUser TryGetAndValidateUser(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName))
                throw new ArgumentNullException(nameof(userName));

            try
            {
                var result = DB.Users_GetUser(userName);
                var user = result.Users.FirstOrDefault();
                if(user == null)
                    return null;

                // A null password makes the Rfc2898DeriveBytes constructor throw, which the catch
                // below turns into a null result.
                using (var pbkdf = new Rfc2898DeriveBytes(password, user.Salt_Bytes, 10000))
                {
                    var computedHash = pbkdf.GetBytes(20);
                    // A user row whose stored bytes differ in any position or in length from the
                    // 20 computed bytes is rejected.
                    if (!user.Password_Bytes.SequenceEqual(computedHash))
                        return null;
                }

                return new BuiltInUser(user, result.UserGroups);
            }
            catch (Exception ex)
            {
                this.LogDebug("TryGetAndValidateUser: " + ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// Users are tried first, so a name that matches both a user and a group resolves to the
        /// user.
        /// </summary>
        [Obsolete("Please use TryGetUser and TryGetGroup instead")]
        public override IUserDirectoryPrincipal TryGetPrincipal(string principalName)
        {
            if (string.IsNullOrEmpty(principalName))
                throw new ArgumentNullException(nameof(principalName));

            var user = this.TryGetUser(principalName);
            if (user != null)
                return user;

            return this.TryGetGroup(principalName);
        }
        public override IEnumerable<IUserDirectoryUser> FindUsers(string searchTerm)
        {
            // The user and group rows are fetched now; the filter and join below run only when the
            // result is enumerated.
            var results = DB.Users_GetUsers();
            // A null or empty term returns every user; otherwise it is a case-insensitive
            // substring test on user name or display name. The group join gives users with no
            // memberships an empty group list.
            return from u in results.Users
                   where string.IsNullOrEmpty(searchTerm) || u.User_Name.IndexOf(searchTerm, StringComparison.OrdinalIgnoreCase) >= 0 || u.Display_Name.IndexOf(searchTerm, StringComparison.OrdinalIgnoreCase) >= 0
                   join g in results.UserGroups on u.User_Name equals g.User_Name into groups
                   select new BasicUserInfo(string.Intern(u.User_Name), u.Display_Name, u.Email_Address, groups.Select(g => string.Intern(g.Group_Name)));
        }
        public override IEnumerable<IUserDirectoryGroup> FindGroups(string searchTerm)
        {
            return from g in DB.Users_GetGroups()
                   where string.IsNullOrEmpty(searchTerm) || g.Group_Name.IndexOf(searchTerm, StringComparison.OrdinalIgnoreCase) >= 0
                   select new BasicGroupInfo(string.Intern(g.Group_Name));
        }
        public override IEnumerable<IUserDirectoryPrincipal> FindPrincipals(string searchTerm)
        {
            // Both sequences are lazy, and all matching users come before any groups.
            return this.FindUsers(searchTerm).AsEnumerable<IUserDirectoryPrincipal>().Concat(this.FindGroups(searchTerm));
        }
        public override IEnumerable<IUserDirectoryUser> GetGroupMembers(string groupName)
        {
            // Each stored user is fetched again through TryGetUser. Users whose lookup fails come
            // back null and are skipped by the null-conditional test.
            return from u in DB.Users_GetUsers().Users
                   let user = this.TryGetUser(u.User_Name)
                   where user?.IsMemberOfGroup(groupName) == true
                   select user;
        }

        /// <summary>
        /// Holds the user's group names. Which constructor is used decides whether groups are known
        /// up front or loaded on the first membership check.
        /// </summary>
        private sealed class BuiltInUser : BasicUserInfo
        {
            private readonly Lazy<HashSet<string>> lazyGroups;

            /// <summary>
            /// Groups are taken from the rows supplied, and lazyGroups stays null, so membership
            /// checks use the base class's stored groups.
            /// </summary>
            public BuiltInUser(Data.Tables.Users user, IEnumerable<UserGroups> groups)
                : base(string.Intern(user.User_Name), user.Display_Name, user.Email_Address, groups.Select(g => string.Intern(g.Group_Name)))
            {
            }
            public BuiltInUser(string name, string displayName, string emailAddress)
                : base(name, displayName, emailAddress)
            {
                // Group loading is deferred until the first IsMemberOfGroup call and then cached
                // for this instance.
                this.lazyGroups = new Lazy<HashSet<string>>(this.GetGroups);
            }

            public override bool IsMemberOfGroup(string groupName)
            {
                // A null lazyGroups means groups came through the first constructor, so the check
                // falls back to the base class.
                return this.lazyGroups == null
                    ? base.IsMemberOfGroup(groupName)
                    : this.lazyGroups.Value.Contains(groupName);
            }
            private HashSet<string> GetGroups()
            {
                var result = DB.Users_GetUser(this.Name);
                // The set ignores case, so a check for "admins" matches a stored "Admins".
                return result.UserGroups.Select(g => string.Intern(g.Group_Name)).ToHashSet(StringComparer.OrdinalIgnoreCase);
            }
        }
    }
}

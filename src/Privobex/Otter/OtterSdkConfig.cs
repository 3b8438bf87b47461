/*
 * Hooks Otter into the shared SDK by registering a Config instance with InedoSdkConfig, which then
 * answers SDK queries about users, environments, servers, rafts and credentials. Most answers are
 * direct DB queries projected into SDK info records, while user directories and rafts are built
 * through Factory. Initialize must be called before the SDK relies on this configuration, and the
 * static constructor widens the allowed TLS protocols before that first call runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Inedo.Configuration;
using Privobex.Extensibility.Credentials;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Extensibility.UserDirectories;
using Privobex.Otter.Data;
using Privobex.Otter.Extensions.RaftRepositories;
using Privobex.Otter.Rafts;
using Privobex.Otter.Users;
using Privobex.Otter.Web;
using Privobex.Otter.Web.Security;
using Inedo.Security;
using Inedo.Serialization;
using Privobex.Web;
using Newtonsoft.Json;

namespace Privobex.Otter
{
    public static class OtterSdkConfig
    {
        /// <summary>
        /// Set after the first registration so that later Initialize calls do nothing.
        /// </summary>
        private static bool initialized;

        public sealed class Config : InedoSdkConfig
        {
            /// <summary>
            /// Key under which the current request's user object is read from the InedoHttpContext
            /// items.
            /// </summary>
            public const string UserKey = "OtterUserInfo";

            public override string BaseUrl => OtterConfig.OtterBaseUrl;
            public override string ProductName => "Otter";
            /// <summary>
            /// Reports the version of the assembly that holds Factory.
            /// </summary>
            public override Version ProductVersion => typeof(Factory).Assembly.GetName().Version;
            public override Type SecuredTaskType => typeof(OtterSecuredTask);
            public override string DefaultRaftName => "Default";
            public override string CommonTempPath => OtterConfig.Execution.DefaultWorkingDirectory;
            public override ITaskChecker GetCurrentTaskChecker() => new TaskChecker(OtterConfig.Web.UserDirectoryId);
            /// <summary>
            /// Yields null when there is no current context or its item collection is null; a
            /// stored value of another type makes the cast throw.
            /// </summary>
            public override IUserDirectoryUser GetCurrentUser() => (IUserDirectoryUser)InedoHttpContext.Current?.Items?[UserKey];
            public override Privobex.Extensibility.UserDirectories.UserDirectory GetCurrentUserDirectory() => Factory.CreateUserDirectory(OtterConfig.Web.UserDirectoryId);
            [Obsolete]
            public override RaftRepository CreateRaftRepository(string raftName, OpenRaftOptions options)
            {
                // Wraps the repository in LegacyRaftRepository for callers of the obsolete API,
                // and returns null when no raft matches the name.
                var r = Factory.CreateRaft(raftName);
                return r == null ? null : new LegacyRaftRepository(r);
            }
            public override IEnumerable<Privobex.SDK.UserDirectoryInfo> GetUserDirectories() => DB.UserDirectories_GetDirectories().Select(d => new Privobex.SDK.UserDirectoryInfo(d.UserDirectory_Id, d.UserDirectory_Name));
            public override Privobex.Extensibility.UserDirectories.UserDirectory CreateUserDirectory(int userDirectoryId) => Factory.CreateUserDirectory(userDirectoryId);

            /// <summary>
            /// Matches the key case-insensitively and returns the first hit's text, or null when no
            /// key matches.
            /// </summary>
            public override string GetConfigValue(string configKey) => DB.Configuration_GetValues().FirstOrDefault(c => c.Key_Name.Equals(configKey, StringComparison.OrdinalIgnoreCase))?.Value_Text;
            public override IEnumerable<Privobex.SDK.EnvironmentInfo> GetEnvironments() => DB.Environments_GetEnvironments().Select(e => new Privobex.SDK.EnvironmentInfo(e.Environment_Id, e.Environment_Name));
            public override IEnumerable<Privobex.SDK.ServerRoleInfo> GetServerRoles() => DB.ServerRoles_GetServerRolesSlim().Select(r => new Privobex.SDK.ServerRoleInfo(r.ServerRole_Id, r.ServerRole_Name));
            public override IEnumerable<Privobex.SDK.ServerInfo> GetServers(bool includeInactive) => DB.Servers_GetServersSlim(includeInactive).Select(s => new Privobex.SDK.ServerInfo(s.Server_Id, s.Server_Name, s.Active_Indicator));
			/// <summary>
			/// Only the Servers_Extended set of the search result is used.
			/// </summary>
			public override IEnumerable<Privobex.SDK.ServerInfo> GetServersInEnvironment(int environmentId) => DB.Servers_SearchServers(In_Environment_Id: environmentId)
                .Servers_Extended
                .Select(s => new Privobex.SDK.ServerInfo(s.Server_Id, s.Server_Name, s.Active_Indicator));
			public override IEnumerable<Privobex.SDK.ServerInfo> GetServersInRole(int roleId)
            {
				using (var db = new DB.Context())
				{
                    var role = db.ServerRoles_GetServerRole(roleId);
					// ToList builds the result before the using block disposes the context, so
					// nothing the caller enumerates later depends on it. An unknown role id gives
					// an empty sequence.
					return role == null ? Enumerable.Empty<SDK.ServerInfo>() : db.Servers_GetServersByRoleName(role.ServerRole_Name)
						.Select(s => new Privobex.SDK.ServerInfo(s.Server_Id, s.Server_Name, s.Active_Indicator))
						.ToList();
				}
            }
            /// <summary>
            /// Always returns an empty sequence.
            /// </summary>
            public override IEnumerable<Privobex.SDK.ProjectInfo> GetProjects() => Enumerable.Empty<Privobex.SDK.ProjectInfo>();

            public override IEnumerable<Privobex.SDK.RaftItemInfo> GetRaftItems(Privobex.Extensibility.RaftRepositories.RaftItemType type, object context)
            {
                // As an iterator, the query runs only when the caller enumerates, and it always
                // reads the default raft whatever context is passed; each item's full text is read
                // as it is yielded.
                foreach (var i in RaftItems.GetItems(RaftId.DefaultRaftId, type))
                {
                    var node = i.RaftItemId;

                    yield return new Privobex.SDK.RaftItemInfo(
                        node.ToString(),
                        node.ToScopedString(),
                        node.ItemType,
                        i.Item.ReadAllText()
                    );
                }
            }
            public override Privobex.SDK.RaftItemInfo GetRaftItem(Privobex.Extensibility.RaftRepositories.RaftItemType type, string itemId, object context)
            {
                // Returns null both when the id does not parse for the given type and when no such
                // item exists, so callers cannot tell the two cases apart.
                var parsedId = RaftItemId.TryParse(type, itemId);
                if (parsedId == null)
                    return null;

                var raftItem = RaftItems.GetItem(parsedId);
                if (!raftItem.Exists)
                    return null;

                return new Privobex.SDK.RaftItemInfo(
                    parsedId.ToString(),
                    parsedId.ToScopedString(),
                    parsedId.ItemType,
                    raftItem.Item.ReadAllText()
                );
            }

            public override IEnumerable<Privobex.SDK.CredentialsInfo> GetCredentials() => DB.Credentials_GetCredentials().Select(GetCredentialsInfo);
            public override IEnumerable<Privobex.SDK.SecureResourceInfo> GetSecureResources() => DB.SecureResources_GetSecureResources().Select(GetResourceInfo);

            /// <summary>
            /// Shared by the list and by-id methods so both produce the same shape of record.
            /// </summary>
            private static Privobex.SDK.CredentialsInfo GetCredentialsInfo(Privobex.Otter.Data.Tables.Credentials_Extended c) => new Privobex.SDK.CredentialsInfo(c.Credential_Id, c.LegacyResourceCredentialType_Name, c.Credential_Name, c.Configuration_Xml, c.Environment_Id, null);
            private static Privobex.SDK.SecureResourceInfo GetResourceInfo(Privobex.Otter.Data.Tables.SecureResources s) => new Privobex.SDK.SecureResourceInfo(s.SecureResource_Id, s.SecureResource_Name, null, s.Credential_Name, s.Configuration_Xml);

            /// <summary>
            /// A missing id throws ArgumentOutOfRangeException with the id in the message instead
            /// of returning null.
            /// </summary>
            public override Privobex.SDK.CredentialsInfo GetCredentialById(int id) => GetCredentialsInfo(DB.Credentials_GetCredential(id) ?? throw new ArgumentOutOfRangeException(nameof(id), $"Credential (ID={id}) does not exist."));
            public override Privobex.SDK.SecureResourceInfo GetSecureResourceById(int id) => GetResourceInfo(DB.SecureResources_GetSecureResource(id) ?? throw new ArgumentOutOfRangeException(nameof(id), $"Resource (ID={id}) does not exist."));
        }

        static OtterSdkConfig()
        {
            // The compound OR adds TLS 1.1 and 1.2 to whatever protocols are already enabled,
            // leaving the existing ones in place.
            System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
        }

        public static void Initialize()
        {
            if (!initialized)
            {
                // Registration happens before the flag is set, so if InedoSdkConfig.Initialize
                // throws, a later call tries again.
                InedoSdkConfig.Initialize(new Config());
                initialized = true;
            }
        }
    }
}

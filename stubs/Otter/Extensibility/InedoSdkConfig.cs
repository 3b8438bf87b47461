// Stand-in for the SDK's host bridge (InedoSdkConfig and the Privobex.SDK *Info records): the
// product registers one configuration at start, through which extensions read the product's
// name, users, infrastructure, raft items and credentials.
using System;
using System.Collections.Generic;
using Inedo.Security;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Extensibility.UserDirectories;

namespace Inedo.Configuration
{
    public abstract class InedoSdkConfig
    {
        /// <summary>The registered configuration, or null before the host registers one.</summary>
        public static InedoSdkConfig Current { get; private set; }

        public static void Initialize(InedoSdkConfig config) => Current = config ?? throw new ArgumentNullException(nameof(config));

        public abstract string BaseUrl { get; }
        public abstract string ProductName { get; }
        public abstract Version ProductVersion { get; }
        public abstract Type SecuredTaskType { get; }
        public abstract string DefaultRaftName { get; }
        public abstract string CommonTempPath { get; }

        public abstract ITaskChecker GetCurrentTaskChecker();
        public abstract IUserDirectoryUser GetCurrentUser();
        public abstract UserDirectory GetCurrentUserDirectory();
        public abstract IEnumerable<Privobex.SDK.UserDirectoryInfo> GetUserDirectories();
        public abstract UserDirectory CreateUserDirectory(int userDirectoryId);
        [Obsolete("Rafts are opened as RaftRepository2.")]
        public abstract RaftRepository CreateRaftRepository(string raftName, OpenRaftOptions options);
        public abstract string GetConfigValue(string configKey);
        public abstract IEnumerable<Privobex.SDK.EnvironmentInfo> GetEnvironments();
        public abstract IEnumerable<Privobex.SDK.ServerRoleInfo> GetServerRoles();
        public abstract IEnumerable<Privobex.SDK.ServerInfo> GetServers(bool includeInactive);
        public abstract IEnumerable<Privobex.SDK.ServerInfo> GetServersInEnvironment(int environmentId);
        public abstract IEnumerable<Privobex.SDK.ServerInfo> GetServersInRole(int roleId);
        public abstract IEnumerable<Privobex.SDK.ProjectInfo> GetProjects();
        public abstract IEnumerable<Privobex.SDK.RaftItemInfo> GetRaftItems(RaftItemType type, object context);
        public abstract Privobex.SDK.RaftItemInfo GetRaftItem(RaftItemType type, string itemId, object context);
        public abstract IEnumerable<Privobex.SDK.CredentialsInfo> GetCredentials();
        public abstract IEnumerable<Privobex.SDK.SecureResourceInfo> GetSecureResources();
        public abstract Privobex.SDK.CredentialsInfo GetCredentialById(int id);
        public abstract Privobex.SDK.SecureResourceInfo GetSecureResourceById(int id);
    }
}

namespace Privobex.SDK
{
    public sealed class UserDirectoryInfo
    {
        public UserDirectoryInfo(int id, string name) => (this.Id, this.Name) = (id, name);
        public int Id { get; }
        public string Name { get; }
    }

    public sealed class EnvironmentInfo
    {
        public EnvironmentInfo(int id, string name) => (this.Id, this.Name) = (id, name);
        public int Id { get; }
        public string Name { get; }
    }

    public sealed class ServerRoleInfo
    {
        public ServerRoleInfo(int id, string name) => (this.Id, this.Name) = (id, name);
        public int Id { get; }
        public string Name { get; }
    }

    public sealed class ServerInfo
    {
        public ServerInfo(int id, string name, bool active) => (this.Id, this.Name, this.Active) = (id, name, active);
        public int Id { get; }
        public string Name { get; }
        public bool Active { get; }
    }

    public sealed class ProjectInfo
    {
        public ProjectInfo(int id, string name) => (this.Id, this.Name) = (id, name);
        public int Id { get; }
        public string Name { get; }
    }

    public sealed class RaftItemInfo
    {
        public RaftItemInfo(string id, string name, RaftItemType type, string content) => (this.Id, this.Name, this.Type, this.Content) = (id, name, type, content);
        public string Id { get; }
        public string Name { get; }
        public RaftItemType Type { get; }
        public string Content { get; }
    }

    public sealed class CredentialsInfo
    {
        public CredentialsInfo(int id, string typeName, string name, string xml, int? environmentId, int? projectId)
            => (this.Id, this.TypeName, this.Name, this.Xml, this.EnvironmentId, this.ProjectId) = (id, typeName, name, xml, environmentId, projectId);
        public int Id { get; }
        public string TypeName { get; }
        public string Name { get; }
        public string Xml { get; }
        public int? EnvironmentId { get; }
        public int? ProjectId { get; }
        public string LegacyResourceCredentialTypeName => this.TypeName;
        public string QualifiedName => string.IsNullOrEmpty(this.TypeName) ? this.Name : this.TypeName + "::" + this.Name;
    }

    public sealed class SecureResourceInfo
    {
        public SecureResourceInfo(int id, string name, int? environmentId, string credentialName, string xml)
            => (this.Id, this.Name, this.EnvironmentId, this.CredentialName, this.Xml) = (id, name, environmentId, credentialName, xml);
        public int Id { get; }
        public string Name { get; }
        public int? EnvironmentId { get; }
        public string CredentialName { get; }
        public string Xml { get; }
    }
}

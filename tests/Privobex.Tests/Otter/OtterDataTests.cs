using System;
using System.Linq;
using System.Text;
using MySqlConnector;
using Privobex.Data;
using Privobex.Otter.Data;
using static Privobex.Otter.Data.TableTypes;
using Xunit;
using static Privobex.Tests.TestHost;

namespace Privobex.Tests.Otter
{
    /// <summary>
    /// Round trips through DB against the database the shipped SQL creates.
    /// </summary>
    [Collection(OtterDatabaseCollection.Name)]
    public class OtterDataTests
    {

        /// <summary>
        /// Builds a parent and child environment, a role depending on a base role, and a server in
        /// both environments, then reads them back through every query.
        /// </summary>
        [Fact]
        public void Infrastructure_ServersRolesEnvironments_RoundTrip()
        {
            // All test classes in the collection share one database, so names are made unique per
            // test.
            var parentName = Unique("prod");
            int parentId = DB.Environments_CreateOrUpdateEnvironment(parentName, null, null).Value;
            int envId = DB.Environments_CreateOrUpdateEnvironment(Unique("prod-east"), null, parentId).Value;
            int baseRoleId = DB.ServerRoles_CreateOrUpdateServerRole(Unique("base")).Value;
            var roleName = Unique("web");
            // The dependency is passed as a comma-separated id list, here with one id. "Files" is
            // the collect-operations list.
            int roleId = DB.ServerRoles_CreateOrUpdateServerRole(roleName, "web servers", null, null, baseRoleId.ToString(), "Files").Value;
            var serverName = Unique("srv");
            // The server's environments are a comma-separated id list. The final false leaves the
            // server inactive.
            int serverId = DB.Servers_CreateOrUpdateServer(serverName, "M", roleId.ToString(), $"{parentId},{envId}", "<Agent />", false).Value;

            var (servers, configs, environments, roles) = DB.Servers_GetServer(Server_Name: serverName);
            var server = Assert.Single(servers);
            Assert.Equal(serverId, server.Server_Id);
            Assert.Equal("<Agent />", server.Agent_Configuration);
            Assert.False(server.Active_Indicator);
            Assert.Empty(configs);
            // The order of the rows is not fixed, so both sides are sorted.
            Assert.Equal(new[] { envId, parentId }.OrderBy(i => i), environments.Select(e => e.Environment_Id).OrderBy(i => i));
            Assert.Equal(parentName, environments.Single(e => e.Environment_Id == envId).Parent_Environment_Name);
            Assert.Equal(roleName, Assert.Single(roles).ServerRole_Name);

            // Passing false leaves out inactive servers; passing true includes them.
            Assert.DoesNotContain(DB.Servers_GetServersSlim(false), s => s.Server_Id == serverId);
            Assert.Contains(DB.Servers_GetServersSlim(true), s => s.Server_Id == serverId);
            Assert.Equal(serverId, Assert.Single(DB.Servers_GetServersByRoleName(roleName)).Server_Id);

            var found = DB.Servers_SearchServers(In_Environment_NamesCsv: parentName);
            Assert.Equal(serverId, Assert.Single(found.Servers_Extended).Server_Id);
            Assert.Equal(roleId, Assert.Single(found.ServerRoleServers_Slim).ServerRole_Id);
            // There are two rows because the server belongs to both environments.
            Assert.Equal(2, found.EnvironmentServers.Count);

            var dependency = Assert.Single(DB.ServerRoles_GetServerRoleDependencies(roleId));
            Assert.Equal(baseRoleId, dependency.DependsOn_ServerRole_Id);
            Assert.Equal("Files", DB.ServerRoles_GetServerRolesSlim().Single(r => r.ServerRole_Id == roleId).CollectOperations_Csv);

            DB.Servers_UpdateServerStatus(serverId, "A", "2.0.1");
            DB.Servers_RecordConfiguration(serverId, null, null, new[]
            {
                new ServerConfigurationEntry { ServerConfigurationType_Name = "File", ServerConfigurationKey_Name = @"C:\a.txt", DriftDetected_Indicator = "Y", CollectedFor_ServerRole_Id = roleId, ServerConfiguration_Configuration = "<File />" }
            });
            var slim = DB.Servers_GetServerSlim(serverId, null);
            Assert.Equal("2.0.1", slim.Agent_Version);
            Assert.Equal("A", slim.ServerStatus_Code);
            var config = Assert.Single(DB.Servers_GetServer(serverId).ServerConfigurations_Extended);
            Assert.Equal(@"C:\a.txt", config.ServerConfigurationKey_Name);
            // The "Y" written above comes back as YNIndicator.Yes.
            Assert.Equal(YNIndicator.Yes, config.DriftDetected_Indicator);
            Assert.Equal(roleName, config.CollectedFor_ServerRole_Name);

            var infrastructure = DB.Infrastructure_GetInfrastructure();
            Assert.Contains(infrastructure.Servers_Slim, s => s.Server_Id == serverId);
            Assert.Contains(infrastructure.ServerRoleDependencies_Extended, d => d.ServerRole_Id == roleId && d.DependsOn_ServerRole_Id == baseRoleId);

            // The server goes first, then its role, then the parent environment.
            DB.Servers_DeleteServer(serverId);
            DB.ServerRoles_DeleteServerRole(roleId);
            DB.Environments_DeleteEnvironment(parentId);
            Assert.Null(DB.Servers_GetServerSlim(serverId, null));
            // Deleting the parent clears the child's parent id and keeps the child.
            Assert.Null(DB.Environments_GetEnvironments().Single(e => e.Environment_Id == envId).Parent_Environment_Id);
        }

        [Fact]
        public void Variables_ScopedToServerAndItsEnvironment_AreAccessibleFromTheServer()
        {
            int envId = DB.Environments_CreateOrUpdateEnvironment(Unique("env"), null, null).Value;
            int serverId = DB.Servers_CreateOrUpdateServer(Unique("srv"), "M", null, envId.ToString()).Value;
            // This server is in no environment. Its value must never appear among the first
            // server's visible values.
            int otherServerId = DB.Servers_CreateOrUpdateServer(Unique("srv"), "M").Value;
            var name = Unique("var");
            // One variable name is set at three scopes: the server, its environment and an
            // unrelated server.
            DB.Variables_CreateOrUpdateVariable(name, "S", Encoding.UTF8.GetBytes("server"), Server_Id: serverId, Sensitive_Indicator: true);
            DB.Variables_CreateOrUpdateVariable(name, "S", Encoding.UTF8.GetBytes("env"), Environment_Id: envId);
            DB.Variables_CreateOrUpdateVariable(name, "S", Encoding.UTF8.GetBytes("other"), Server_Id: otherServerId);

            // Only the value set on exactly this server is returned.
            var own = Assert.Single(DB.Variables_GetVariablesForScope(serverId));
            Assert.True(own.Sensitive_Indicator);
            Assert.Equal("server", Encoding.UTF8.GetString(own.Variable_Value));

            // With expansion, the environment's value is added. Without expansion, only the
            // server's own value is left.
            var visible = DB.Variables_GetVariablesAccessibleFromScope(serverId, Variable_Name: name, ExpandRolesAndEnvironments_Indicator: true);
            Assert.Equal(new[] { "env", "server" }, visible.Select(v => Encoding.UTF8.GetString(v.Variable_Value)).OrderBy(v => v));
            Assert.Single(DB.Variables_GetVariablesAccessibleFromScope(serverId, Variable_Name: name, ExpandRolesAndEnvironments_Indicator: false));

            DB.Variables_DeleteVariable(own.Variable_Id);
            Assert.Empty(DB.Variables_GetVariablesForScope(serverId));
        }

        [Fact]
        public void CredentialsAndSecureResources_RoundTrip()
        {
            var name = Unique("cred");
            // True here comes back as AllowFunctionAccess_Indicator Yes.
            int id = DB.Credentials_CreateOrUpdateCredential(name, null, "UsernamePassword", "<Credentials />", true).Value;
            var byName = DB.Credentials_GetCredentialByName("UsernamePassword", name);
            Assert.Equal(id, byName.Credential_Id);
            Assert.Equal(YNIndicator.Yes, byName.AllowFunctionAccess_Indicator);
            Assert.Equal("<Credentials />", DB.Credentials_GetCredential(id).Configuration_Xml);
            Assert.Contains(DB.Credentials_GetCredentials(), c => c.Credential_Id == id);

            // The resource refers to its credential by name, not by id.
            int resourceId = DB.SecureResources_CreateOrUpdateSecureResource(Unique("res"), null, "<Resource />", name).Value;
            Assert.Equal(name, DB.SecureResources_GetSecureResource(resourceId).Credential_Name);
            Assert.Contains(DB.SecureResources_GetSecureResources(), r => r.SecureResource_Id == resourceId);
        }

        [Fact]
        public void RaftsAndRaftItems_KeepEachSavedVersion()
        {
            // The database creation script provides a raft named "Default".
            var raft = DB.Rafts_GetRafts().Single(r => r.Raft_Name == "Default");
            Assert.Equal("Default", DB.Rafts_GetRaft(raft.Raft_Id).Raft_Name);

            var itemName = Unique("item") + ".otter";
            int itemId = DB.Rafts_CreateOrUpdateRaftItem(raft.Raft_Id, 3, itemName, DateTime.UtcNow, "admin", new byte[] { 1 }).Value;
            // Saving the same raft, type and name again keeps the item id and adds a version.
            Assert.Equal(itemId, DB.Rafts_CreateOrUpdateRaftItem(raft.Raft_Id, 3, itemName, DateTime.UtcNow, "admin", new byte[] { 2 }).Value);

            // With true the latest content is returned. With false the content is left out.
            IRaftItem item = Assert.Single(DB.Rafts_GetRaftItems(raft.Raft_Id, 3, itemName, true));
            Assert.Equal(new byte[] { 2 }, item.Content_Bytes);
            Assert.Null(Assert.Single(DB.Rafts_GetRaftItems(raft.Raft_Id, 3, itemName, false)).Content_Bytes);
            // Versions come back newest first.
            Assert.Equal(new[] { 2, 1 }, DB.Rafts_GetRaftItemVersions(itemId).Select(v => v.RaftItemVersion_Number));
        }

        [Fact]
        public void UsersAndGroups_RoundTrip()
        {
            var user = Unique("user");
            var group = Unique("group");
            // Group membership is given as XML, and the named group exists afterwards.
            DB.Users_CreateOrUpdateUser(user, "A User", "a@example.test", $"<Groups><Group Name=\"{group}\" /></Groups>", true);
            DB.Users_SetPassword(user, new byte[] { 1, 2 }, new byte[] { 3, 4 }, true);

            var (users, userGroups) = DB.Users_GetUser(user);
            var row = Assert.Single(users);
            Assert.Equal("A User", row.Display_Name);
            Assert.Equal(new byte[] { 1, 2 }, row.Password_Bytes);
            Assert.Equal(new byte[] { 3, 4 }, row.Salt_Bytes);
            Assert.Equal(YNIndicator.No, row.ChangePasswordOnLogin_Indicator);
            Assert.Equal(group, Assert.Single(userGroups).Group_Name);
            Assert.Contains(DB.Users_GetGroups(), g => g.Group_Name == group);
            Assert.Contains(DB.Users_GetUsers().UserGroups, g => g.User_Name == user && g.Group_Name == group);
        }

        [Fact]
        public void ExecutionsAndLogs_RoundTrip()
        {
            int executionId = DB.Executions_CreateExecution("M", DateTime.UtcNow, "E", "Manual").Value;
            int scope = DB.Executions_CreateLogScope(executionId, Encoding.UTF8.GetBytes("Scope"), null, DateTime.UtcNow).Value;
            // A single entry is added first, followed by a batch of two. All three share one
            // scope.
            DB.Executions_AddLogEntry(executionId, scope, 10, Encoding.UTF8.GetBytes("one"), DateTime.UtcNow);
            // The 120 milliseconds must survive the round trip.
            var date = new DateTime(2026, 1, 2, 3, 4, 5, 120, DateTimeKind.Utc);
            DB.Executions_AddLogEntries(executionId, scope, new[]
            {
                new ScopedExecutionLogEntry { LogEntry_Sequence = 1, LogEntry_Level = 20, LogEntry_Text = Encoding.UTF8.GetBytes("two"), LogEntry_Date = date },
                new ScopedExecutionLogEntry { LogEntry_Sequence = 2, LogEntry_Level = 0, LogEntry_Text = Encoding.UTF8.GetBytes("debug"), LogEntry_Date = date }
            }, null);
            DB.Executions_CompleteLogScope(executionId, scope, DateTime.UtcNow);

            var logScope = Assert.Single(DB.Executions_GetExecutionLogScopes(executionId));
            Assert.Equal("Scope", Encoding.UTF8.GetString(logScope.Scope_Name));
            // This is the highest level across all three entries in the scope.
            Assert.Equal(20, logScope.HighestLogEntry_Level);
            // With false, the level-0 entry is left out. With true, all three entries are
            // returned.
            var entries = DB.Executions_GetLogEntries(executionId, null, null, false);
            Assert.Equal(new[] { "one", "two" }, entries.Select(e => Encoding.UTF8.GetString(e.LogEntry_Text)));
            Assert.Equal(new[] { 1, 2 }, entries.Select(e => e.LogEntry_Sequence));
            Assert.Equal(date, entries[1].LogEntry_Date);
            Assert.Equal(3, DB.Executions_GetLogEntries(executionId, null, null, true).Count);
        }

        [Fact]
        public void AgentConnections_RoundTrip()
        {
            int connectionId = DB.AgentConnections_CreateConnection("127.0.0.1").Value;
            DB.AgentConnections_UpdateConnection(connectionId, null, null, "handshake done");
            var connection = DB.AgentConnections_GetConnections(1000).Single(c => c.AgentConnection_Id == connectionId);
            Assert.Equal("handshake done", connection.Details_Text);
            Assert.Null(connection.Disconnected_Date);
            // Every open connection gets a disconnect date.
            DB.AgentConnections_DeactivateAll();
            Assert.NotNull(DB.AgentConnections_GetConnections(1000).Single(c => c.AgentConnection_Id == connectionId).Disconnected_Date);
            DB.AgentConnections_DeleteConnection(connectionId);
            Assert.DoesNotContain(DB.AgentConnections_GetConnections(1000), c => c.AgentConnection_Id == connectionId);
        }

        [Fact]
        public void ProcedureGivenUnknownId_RaisesItsError()
        {
            // No server has this id. The procedure's own error text reaches the caller as a
            // MySqlException.
            var e = Assert.Throws<MySqlException>(() => DB.Servers_UpdateServerStatus(int.MaxValue, "A"));
            Assert.Equal("Server not found.", e.Message);
            // An unknown parent environment id also raises an error.
            Assert.Throws<MySqlException>(() => DB.Environments_CreateOrUpdateEnvironment(Unique("env"), null, int.MaxValue));
        }
    }
}

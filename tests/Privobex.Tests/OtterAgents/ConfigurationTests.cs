using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Inedo.ExecutionEngine.Executer;
using Inedo.Serialization;
using Privobex.Extensibility.Configurations;
using Privobex.Otter.Data;
using Privobex.Otter.Extensions.Agents.Local;
using Privobex.Otter.Extensions.Configurations;
using Privobex.Otter.Extensions.Configurations.Files;
using Privobex.Otter.Extensions.Configurations.Otter;
using Privobex.Tests.Otter;
using Xunit;
using static Privobex.Tests.OtterAgents.OtterAgentsData;
using static Privobex.Tests.TestHost;

namespace Privobex.Tests.OtterAgents
{
    /// <summary>
    /// Configurations collected on a server, compared with a template and stored for the server.
    /// </summary>
    [Collection(OtterDatabaseCollection.Name)]
    public class ConfigurationTests
    {
        /// <summary>
        /// Collected mounts compare on label and existence but not on free space. They are then
        /// stored with the drift flag, the role and the execution they were collected for.
        /// </summary>
        [Fact]
        public async Task CollectMounts_ComparedAndStored()
        {
            var role = Unique("files");
            int roleId = DB.ServerRoles_CreateOrUpdateServerRole(role).Value;
            var serverName = Unique("srv");
            // A LocalAgent is stored as this server's agent, so the agent built from the server id
            // below runs the collection on the test machine.
            int serverId = DB.Servers_CreateOrUpdateServer(serverName, "M", roleId.ToString(), null, Persistence.SerializeToPersistedObjectXml(new LocalAgent())).Value;
            // The execution row exists only so the stored configuration can point at it; it is
            // checked against CollectedOn_Execution_Id below.
            int executionId = DB.Executions_CreateExecution("R", System.DateTime.UtcNow, "A", Server_Id: serverId).Value;

            var context = NewContext();
            context.ServerId = serverId;
            context.Agent = Privobex.Otter.Extensibility.Agents.OtterAgent.Create(serverId);
            // Files::Collect-Mounts returns a MultiConfiguration of mounts; the cast throws if the
            // operation returns anything else.
            var mounts = (MultiConfiguration<MountConfiguration>)await ScriptEngineStandIn.ExecuteOperationAsync("Files::Collect-Mounts", null, context);
            // Single throws unless the host has exactly one mount named "/".
            var root = mounts.Single(m => m.Name == "/");
            Assert.True(root.Exists);
            Assert.True(root.TotalSize > 0);

            // Free space is not compared; the label is.
            var template = new MountConfiguration { Name = "/", Label = root.Label, TotalSize = root.TotalSize, AvailableFreeSpace = root.AvailableFreeSpace + 1 };
            // AvailableFreeSpace is one larger than collected, yet the comparison is still equal.
            Assert.True((await template.CompareAsync(root, context)).AreEqual);
            template.Label = "other";
            // Only the label is reported, though free space still differs by one.
            Assert.Equal(new[] { "Label" }, (await template.CompareAsync(root, context)).Differences.Select(d => d.Name));
            // Two mounts that do not exist compare equal without any sizes or label set.
            Assert.True((await new MountConfiguration { Name = "/", Exists = false }.CompareAsync(new MountConfiguration { Name = "/", Exists = false }, context)).AreEqual);

            // The persistence context gathers into this collector; nothing reaches the database
            // until StoreAsync.
            var collector = new ServerConfigurationCollector(null);
            var persistence = new OtterConfigurationPersistenceContext(collector, serverId, executionId, roleId, new ListLog());
            mounts.Persist(persistence);
            // The status is set after Persist, and it is what comes back as
            // DriftDetected_Indicator.
            await persistence.SetConfigurationStatusAsync(nameof(MountConfiguration), "/", ConfigurationStatus.Drift);
            using (var db = new DB.Context())
                await collector.StoreAsync(db, serverId, executionId);

            var stored = DB.ServerConfigurations_GetConfiguration(serverId, nameof(MountConfiguration), "/");
            Assert.True((bool)stored.DriftDetected_Indicator);
            Assert.Equal(roleId, stored.CollectedFor_ServerRole_Id);
            Assert.Equal(executionId, stored.CollectedOn_Execution_Id);
            // The stored XML round-trips to the collected TotalSize.
            Assert.Equal(root.TotalSize, Persistence.DeserializeFromPersistedObjectXml<MountConfiguration>(stored.ServerConfiguration_Configuration, true).TotalSize);

        }

        /// <summary>
        /// Covers a server that does not exist yet, an unknown role that is logged rather than
        /// thrown, and role names matched regardless of case. It also checks that a changed
        /// environment list and execution type are each reported.
        /// </summary>
        [Fact]
        public async Task ServerConfiguration_SetComparedWithOtter()
        {
            var role = Unique("web");
            DB.ServerRoles_CreateOrUpdateServerRole(role);
            var env = Unique("test");
            DB.Environments_CreateOrUpdateEnvironment(env, null, null);
            var log = new ListLog();

            // "no-such-role" is never created.
            var template = new ServerConfiguration { ServerName = Unique("srv"), ServerRoles = new[] { role, "no-such-role" }, Environments = new[] { env }, RoutineExecutionType = "C" };
            // Before SetServer there is no such server, so the only difference is Exists.
            Assert.Equal(new[] { "Exists" }, (await template.CompareAsync(ServerConfiguration.FromOtter(log, DB.Servers_GetServer(Server_Name: template.ServerName), template), null)).Differences.Select(d => d.Name));

            // SetServer creates the server; the unknown role only leaves a log message.
            ServerConfiguration.SetServer(log, template);
            Assert.Contains(log.Messages, m => m.Message.Contains("no-such-role"));

            // The upper-cased role name still compares equal to the stored one.
            template.ServerRoles = new[] { role.ToUpperInvariant() };
            var actual = ServerConfiguration.FromOtter(log, DB.Servers_GetServer(Server_Name: template.ServerName), template);
            Assert.True((await template.CompareAsync(actual, null)).AreEqual);
            // The template names no agent, yet the stored server gets a LocalAgent.
            Assert.IsType<LocalAgent>(Persistence.DeserializeFromPersistedObjectXml<Privobex.Otter.Extensibility.Agents.OtterAgent>(DB.Servers_GetServer(Server_Name: template.ServerName).Servers_Extended.Single().Agent_Configuration, true));

            template.Environments = new string[0];
            template.RoutineExecutionType = "E";
            // Differences come in this order: RoutineExecutionType, then Environments.
            Assert.Equal(new[] { "RoutineExecutionType", "Environments" }, (await template.CompareAsync(actual, null)).Differences.Select(d => d.Name));
        }
    }
}

namespace Privobex.Tests.OtterAgents
{
    public class ContainerAndCredentialTests
    {
        /// <summary>
        /// Running time is shown in the largest whole unit. The unit is plural from 2 upward, and
        /// exactly 24 hours is "1 day".
        /// </summary>
        [Theory]
        [InlineData(0, 0, 30, "up 30 sec")]
        [InlineData(0, 1, 0, "up 1 min")]
        [InlineData(1, 0, 0, "up 1 hr")]
        [InlineData(5, 0, 0, "up 5 hrs")]
        [InlineData(24, 0, 0, "up 1 day")]
        [InlineData(72, 0, 0, "up 3 days")]
        public void DockerContainer_RunningTimeIsShownInWholeUnits(int hours, int minutes, int seconds, string expected)
        {
            // A fixed collection time keeps the result independent of the clock.
            var collected = new System.DateTime(2026, 1, 10, 12, 0, 0);
            // StartedAt is a round-trip ("o") timestamp string.
            var container = new Privobex.Otter.Extensibility.Configurations.DockerContainerConfiguration { Running = true, StartedAt = collected.Subtract(new System.TimeSpan(hours, minutes, seconds)).ToString("o") };
            Assert.Equal(expected, container.FormatState(collected).relativeTimeDescription);
        }

        [Fact]
        public void WindowsCredentials_EqualByUserAndPasswordText()
        {
            // The passwords are separate SecureString instances, so equality goes by their text.
            var a = new Privobex.Otter.Extensions.Credentials.WindowsCredentials { UserName = @"CORP\deploy", Password = OtterAgentsData.Secure("pw") };
            var b = new Privobex.Otter.Extensions.Credentials.WindowsCredentials { UserName = @"corp\DEPLOY", Password = OtterAgentsData.Secure("pw") };
            // User names differing only in case are equal, and GetHashCode must agree with that.
            Assert.Equal(a, b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.NotEqual(a, new Privobex.Otter.Extensions.Credentials.WindowsCredentials { UserName = @"CORP\deploy", Password = OtterAgentsData.Secure("other") });
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Inedo.Serialization;
using Newtonsoft.Json;
using Privobex.Otter.Data;
using Privobex.Otter.Extensions.GeneralExecutions;
using Privobex.Tests.Agents;
using Xunit;
using static Privobex.Tests.TestHost;

namespace Privobex.Tests.Otter
{
    /// <summary>
    /// The Otter service program (`run`) against the fixture's database: it registers its node,
    /// logs to the database and runs the general executions queued there.
    /// </summary>
    [Collection(OtterDatabaseCollection.Name)]
    public class OtterServiceTests
    {
        private const string ExeName = "PrivobexOtterService.exe";

        /// <summary>
        /// Queues a pending general execution whose persisted XML carries the infrastructure as
        /// UTF-8 JSON. Returns the new execution id.
        /// </summary>
        private static int QueueImport(object infrastructure) => DB.Executions_CreateExecution(
            Domains.ExecutionType.General, null, Domains.ExecutionRunState.Pending, "Import Infrastructure",
            Persistence.SerializeToPersistedObjectXml(new ImportInfrastructureExecution { InfrastructureJson = PrivobexLib.UTF8Encoding.GetBytes(JsonConvert.SerializeObject(infrastructure)) })).Value;

        private static async Task<Privobex.Otter.Data.Tables.Executions_Extended> WaitForCompletionAsync(int executionId)
        {
            // Polls up to 30 seconds (300 × 100 ms), then throws.
            for (int i = 0; i < 300; i++)
            {
                var execution = DB.Executions_GetExecution(executionId);
                if (execution.ExecutionRunState_Code == Domains.ExecutionRunState.Completed)
                    return execution;
                await Task.Delay(100);
            }
            throw new TimeoutException("Execution " + executionId + " did not complete.");
        }

        /// <summary>
        /// True includes entries of every level, so no log line is filtered out.
        /// </summary>
        private static string[] LogOf(int executionId) => DB.Executions_GetLogEntries(executionId, null, null, true).Select(e => PrivobexLib.UTF8Encoding.GetString(e.LogEntry_Text)).ToArray();

        [Fact]
        public async Task Run_RegistersTheNodeAndRunsAQueuedImport()
        {
            var p = Unique("svc");
            using (var service = new AgentProcess(exeName: ExeName))
            {
                // A unique node name lets the registered node be found among those of earlier
                // runs.
                service.Environment["OTTER_NODE_NAME"] = p;
                service.StartInTerminal();
                // The import is queued after start; the service picks up pending executions from
                // the database.
                int executionId = QueueImport(new
                {
                    environments = new[] { new { name = p + "Prod" } },
                    roles = new[] { new { name = p + "Base" }, new { name = p + "Web" } },
                    servers = new[]
                    {
                        new { name = p + "Web1", environments = new[] { p + "Prod" }, roles = new[] { p + "Web" } },
                        new { name = p + "Web2", environments = new[] { p + "Prod" }, roles = new[] { p + "Web", p + "Base" } }
                    }
                });

                var execution = await WaitForCompletionAsync(executionId);
                Assert.Equal(Domains.ExecutionStatus.Normal, execution.ExecutionStatus_Code);
                Assert.Contains("Creating server " + p + "Web2...", LogOf(executionId));
                Assert.NotNull(DB.Servers_GetServer(Server_Name: p + "Web1").Servers_Extended.SingleOrDefault());
                Assert.Contains(DB.ClusterNodes_GetNodes(), n => n.Node_Name == p && n.NodeType_Code == Domains.ClusterNodeTypes.Service);
                // The test runs without an encryption key: the service's warning is in the database log.
                Assert.Contains(DB.LogMessages_GetMessages(100), m => m.Message_Text.StartsWith("No encryption key is configured."));

                // Ctrl-C must end the service with exit code 0.
                Assert.Equal(0, service.PressCtrlC());
            }
        }

        [Fact]
        public async Task Run_CompletesABadImportAsFailed_AndNeedsAConnectionString()
        {
            var exe = Path.Combine(Path.GetDirectoryName(typeof(OtterServiceTests).Assembly.Location), ExeName);
            // env -u removes the variable, so the service finds no connection string and exits
            // with code 1.
            var error = Assert.Throws<InvalidOperationException>(() => Run("env", $"-u OTTER_SQL_CONNECTION_STRING mono {exe} run"));
            Assert.Contains("exit code 1: No database connection string", error.Message);

            var p = Unique("bad");
            using (var service = new AgentProcess(exeName: ExeName))
            {
                service.StartInTerminal();
                // The server names an environment the import does not define. Validation fails,
                // and the execution still completes, with Error status.
                int executionId = QueueImport(new { servers = new[] { new { name = p + "Lost", environments = new[] { p + "Nowhere" } } } });

                var execution = await WaitForCompletionAsync(executionId);
                Assert.Equal(Domains.ExecutionStatus.Error, execution.ExecutionStatus_Code);
                Assert.Contains("Imported configuration failed validation: Unknown environment \"" + p + "Nowhere\" specified in server " + p + "Lost.", LogOf(executionId));
            }
        }
    }
}

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Privobex.Otter.Data;
using Privobex.Otter.Execution;
using Privobex.Otter.Extensions.GeneralExecutions;
using Privobex.Otter.GeneralExecutions;
using Privobex.Otter.Infrastructure;
using Privobex.Tests.Otter;
using Xunit;

namespace Privobex.Tests.OtterAgents
{
    /// <summary>
    /// An infrastructure JSON file of environments, roles and servers imported into the database,
    /// with its log scopes written for the execution.
    /// </summary>
    [Collection(OtterDatabaseCollection.Name)]
    public class ImportInfrastructureTests
    {
        /// <summary>
        /// Every name carries the test's prefix so runs do not meet each other's rows. The file
        /// covers a parent environment with a variable, a role dependency, a Remediate drift
        /// setting and an inactive server.
        /// </summary>
        private static object Infrastructure(string prefix) => new
        {
            environments = new object[]
            {
                new { name = prefix + "Prod" },
                new { name = prefix + "ProdEast", parentName = prefix + "Prod", variables = new { Region = new { value = "east", type = "S" } } }
            },
            roles = new object[]
            {
                new { name = prefix + "Base" },
                new { name = prefix + "Web", dependencies = new[] { prefix + "Base" } }
            },
            servers = new object[]
            {
                new { name = prefix + "Web1", environments = new[] { prefix + "ProdEast" }, roles = new[] { prefix + "Web" }, drift = "Remediate" },
                new { name = prefix + "Web2", environments = new[] { prefix + "Prod" }, roles = new[] { prefix + "Web", prefix + "Base" }, active = false }
            }
        };

        /// <summary>
        /// The context is disposed before it is returned. Its ScopeNames and Messages still work
        /// because they read from the database by execution id.
        /// </summary>
        private static async Task<GeneralExecutionTestContext> ImportAsync(object infrastructure, bool dryRun = false, bool mirror = false)
        {
            var context = new GeneralExecutionTestContext("Import Infrastructure");
            using (context)
            {
                await new ImportInfrastructureExecution
                {
                    InfrastructureJson = PrivobexLib.UTF8Encoding.GetBytes(infrastructure as string ?? JsonConvert.SerializeObject(infrastructure)),
                    IncludeVariables = true,
                    DryRun = dryRun,
                    Mirror = mirror
                }.ExecuteAsync(context);
            }
            return context;
        }

        [Fact]
        public async Task Import_TwoEnvironmentsRolesAndServers()
        {
            // A random six-character prefix keeps this run's names apart from earlier rows in the
            // shared database.
            var p = "i" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var context = await ImportAsync(Infrastructure(p));

            var all = new AllInfrastructureJsonModel(DB.Infrastructure_GetInfrastructure());
            var east = all.Environments.Single(e => e.Name == p + "ProdEast");
            Assert.Equal(p + "Prod", east.ParentEnvironmentName);
            Assert.Equal("east", east.Variables["Region"].Value);
            Assert.Equal(new[] { p + "Base" }, all.Roles.Single(r => r.Name == p + "Web").Dependencies);
            var web2 = all.Servers.Single(s => s.Name == p + "Web2");
            Assert.False(web2.Active);
            // Roles are sorted because the stored order is not what is checked.
            Assert.Equal(new[] { p + "Base", p + "Web" }, web2.Roles.OrderBy(r => r));
            var web1 = DB.Servers_GetServer(Server_Name: p + "Web1");
            // A drift of "Remediate" is stored as routine usage code "E".
            Assert.Equal("E", web1.Servers_Extended.Single().RoutineConfigurationUsage_Code);
            Assert.Equal(new[] { p + "ProdEast" }, web1.Environments_Slim.Select(e => e.Environment_Name));

            Assert.Contains("Import Roles", context.ScopeNames);
            Assert.Contains("Import Environments", context.ScopeNames);
            Assert.Contains("Import " + p + "Web1", context.ScopeNames);
            Assert.Contains("Creating server " + p + "Web1...", context.Messages);

            // A second import of the same file changes nothing.
            var again = await ImportAsync(Infrastructure(p));
            // Re-importing the same file must log no create or update.
            Assert.DoesNotContain(again.Messages, m => m.StartsWith("Creating") || m.StartsWith("Updating"));
        }

        [Fact]
        public async Task Import_DryRunSavesNothing()
        {
            var p = "d" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // This server is not in the file, so mirror mode plans to delete it.
            DB.Servers_CreateOrUpdateServer(p + "Old", "M", null, null, "<Agent />");
            var context = await ImportAsync(Infrastructure(p), dryRun: true, mirror: true);

            Assert.Contains("Dry run mode is enabled; infrastruture changes will not be saved.", context.Messages);
            Assert.Contains("Creating server " + p + "Web2...", context.Messages);
            Assert.Contains("Deleting server " + p + "Old...", context.Messages);
            // The delete is logged but not carried out.
            Assert.NotNull(DB.Servers_GetServer(Server_Name: p + "Old").Servers_Extended.SingleOrDefault());
            var all = new AllInfrastructureJsonModel(DB.Infrastructure_GetInfrastructure());
            // Only the pre-existing server carries the prefix; nothing from the file was saved.
            Assert.Equal(new[] { p + "Old" }, all.Servers.Where(s => s.Name.StartsWith(p)).Select(s => s.Name));
            Assert.DoesNotContain(all.Environments, e => e.Name.StartsWith(p));
            Assert.DoesNotContain(all.Roles, r => r.Name.StartsWith(p));
        }

        [Fact]
        public async Task Import_BadFile_IsRejected()
        {
            var p = "b" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The server names an environment that is not in the file, so validation rejects the
            // file and saves nothing.
            var context = await ImportAsync(new { servers = new[] { new { name = p + "Lost", environments = new[] { p + "Nowhere" } } } });
            Assert.Contains("Imported configuration failed validation: Unknown environment \"" + p + "Nowhere\" specified in server " + p + "Lost.", context.Messages);
            Assert.Null(DB.Servers_GetServer(Server_Name: p + "Lost").Servers_Extended.FirstOrDefault());

            // Truncated JSON throws out of the execution instead of being logged.
            await Assert.ThrowsAnyAsync<JsonException>(() => ImportAsync("{ \"servers\": [ "));
        }
    }
}

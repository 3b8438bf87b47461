using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Inedo.Diagnostics;
using Inedo.ExecutionEngine;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Otter.Data;
using Privobex.Otter.Data.Tables;
using Privobex.Otter.Rafts;
using Privobex.Otter.Servers;
using Privobex.Tests.Otter;
using Privobex.Tests.OtterAgents;
using Xunit;
using static Privobex.Tests.OtterRafts.DatabaseRaftTests;
using static Privobex.Tests.TestHost;

namespace Privobex.Tests.OtterRafts
{
    [Collection(OtterDatabaseCollection.Name)]
    public class ServerPlanTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so this runs before each one.
        /// </summary>
        public ServerPlanTests() => PlanValidator.EnsureInitialized();

        [Fact]
        public async Task Plan_ForServerWithTwoRoles_RunsDependenciesFirst_ThenCollection()
        {
            var baseRole = Unique("base");
            var webRole = Unique("web");
            var dbRole = Unique("db");
            int baseId = DB.ServerRoles_CreateOrUpdateServerRole(baseRole).Value;
            // The fifth argument makes web depend on base, so base must come before web in the
            // plan.
            int webId = DB.ServerRoles_CreateOrUpdateServerRole(webRole, null, null, null, baseId.ToString()).Value;
            // The db role has no script body of its own, only the collect statement
            // "RaftTest::Collect-Things".
            int dbId = DB.ServerRoles_CreateOrUpdateServerRole(dbRole, null, null, null, null, "RaftTest::Collect-Things").Value;
            var serverName = Unique("srv");
            // The server's collect list mixes one resolvable action with two that can't be
            // resolved. Each unresolved name is logged as "Unknown collect statement" instead of
            // failing the plan.
            DB.Servers_CreateOrUpdateServer(serverName, "M", $"{webId},{dbId}", null, "<Agent />", true, "Collect-Things,Nope::Unknown,PSEval");
            SignIn("dave");
            RaftItems.WriteItem(RaftItemType.Role, baseRole, "RaftTest::Ensure-Thing Name: base;");
            RaftItems.WriteItem(RaftItemType.Role, webRole, "for server x { RaftTest::Ensure-Thing Name: web; }");
            RaftItems.WriteItem(RaftItemType.Role, dbRole, "# collection only");
            // Cleared after the role scripts are written, so the builder reads these scripts and
            // not results cached by an earlier test.
            ServerPlanBuilder.ClearCache();
            var (server, roles) = GetServer(serverName);
            var log = new ListLog();

            var plan = await ServerPlanBuilder.BuildConfigureServerStatementAsync(server, roles, log);

            Assert.Equal("server", plan.ContextType);
            Assert.Equal(serverName, plan.ContextValue);
            var blocks = plan.Body.Statements;
            var names = blocks.Select(b => b.Description).ToList();
            // Only the dependency order of the role blocks is fixed, so the three names are
            // compared as a set and then base-before-web is checked on its own.
            Assert.Equal(new[] { baseRole, dbRole, webRole }.OrderBy(n => n), names.Take(3).OrderBy(n => n));
            Assert.True(names.IndexOf(baseRole) < names.IndexOf(webRole));
            // The server-level collection always follows the role blocks, as block 3 here.
            Assert.Equal("Additional Collection", names[3]);
            var baseBlock = Assert.IsType<SetContextStatement>(blocks[names.IndexOf(baseRole)]);
            Assert.Equal("role", baseBlock.ContextType);
            Assert.Equal("base", Assert.IsType<ActionStatement>(baseBlock.Body.Statements[0]).NamedArguments["Name"]);
            // Each role block ends with an await statement.
            Assert.IsType<AwaitStatement>(baseBlock.Body.Statements.Last());
            Assert.Equal("Collect-Things", Assert.IsType<ActionStatement>(((SetContextStatement)blocks[names.IndexOf(dbRole)]).Body.Statements[0]).ActionName.Name);
            // The only survivor of the server's collect list is "Collect-Things", the same action
            // the db role names with a namespace.
            Assert.Equal("Collect-Things", Assert.IsType<ActionStatement>(Assert.IsType<AnonymousBlockStatement>(blocks[3]).Body.Statements.Single()).ActionName.FullName);
            Assert.Contains(log.Messages, m => m.Message.StartsWith("Unknown collect statement \"Nope::Unknown\""));
            Assert.Contains(log.Messages, m => m.Message.StartsWith("Unknown collect statement \"PSEval\""));
        }

        [Fact]
        public async Task Plan_IsAbandoned_WhenARoleScriptDoesNotCompile_AndEmptyWhenNothingToDo()
        {
            var badRole = Unique("bad");
            var emptyRole = Unique("empty");
            int badId = DB.ServerRoles_CreateOrUpdateServerRole(badRole).Value;
            int emptyId = DB.ServerRoles_CreateOrUpdateServerRole(emptyRole).Value;
            var badServer = Unique("srv");
            var idleServer = Unique("srv");
            DB.Servers_CreateOrUpdateServer(badServer, "M", badId.ToString(), null, "<Agent />", true);
            DB.Servers_CreateOrUpdateServer(idleServer, "M", emptyId.ToString(), null, "<Agent />", true);
            SignIn("dave");
            // "widget" is not a valid context. The script fails to compile, and the whole plan is
            // null rather than partial.
            RaftItems.WriteItem(RaftItemType.Role, badRole, "for widget w { }");
            ServerPlanBuilder.ClearCache();
            var log = new ListLog();

            var (server, roles) = GetServer(badServer);
            Assert.Null(await ServerPlanBuilder.BuildConfigureServerStatementAsync(server, roles, log));
            Assert.Contains(log.Messages, m => m.Message.Contains("Invalid context \"widget\""));
            Assert.Contains("Error processing role configuration script for " + badServer + ": " + badRole, log.Messages.Select(m => m.Message));

            (server, roles) = GetServer(idleServer);
            // A server whose only role has no script also gets null. Only the "Nothing to do" log
            // line tells the two cases apart.
            Assert.Null(await ServerPlanBuilder.BuildConfigureServerStatementAsync(server, roles, log));
            Assert.Contains("Nothing to do for server " + idleServer, log.Messages.Select(m => m.Message));
        }

        private static (Servers_Extended, IList<IServerRole>) GetServer(string name)
        {
            var result = DB.Servers_GetServer(Server_Name: name);
            return (result.Servers_Extended.Single(), result.ServerRoleServers_Extended.Cast<IServerRole>().ToList());
        }
    }
}

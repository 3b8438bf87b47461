using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Inedo.ExecutionEngine;
using Inedo.ExecutionEngine.Executer;
using Inedo.ExecutionEngine.Parser;
using Privobex.Otter.Data;
using Privobex.Otter.Execution.ResourcePools;
using Privobex.Tests.Otter;
using Xunit;
using static Privobex.Tests.OtterAgents.OtterAgentsData;
using static Privobex.Tests.TestHost;

namespace Privobex.Tests.OtterAgents
{
    /// <summary>
    /// Acquire-Server / Release-Server and $AcquiredServers on a role of two servers, as the
    /// engine calls them.
    /// </summary>
    [Collection(OtterDatabaseCollection.Name)]
    public class ResourcePoolTests
    {
        /// <summary>
        /// xUnit creates a new instance per test, so this runs before every test.
        /// </summary>
        public ResourcePoolTests() => Privobex.Tests.OtterRafts.PlanValidator.EnsureInitialized();

        /// <summary>Compiles and validates the operation's own example form, then runs it.</summary>
        private static Task AcquireAsync(string role, StandInExecutionContext context)
        {
            // The operation is compiled from script text so its parameter names pass the compiler
            // and validator before it runs.
            var output = Compiler.Compile($"Acquire-Server(\n   Role: {role},\n   ServerName => $Acquired\n);");
            Assert.Empty(output.Errors);
            var action = Assert.IsType<ActionStatement>(output.Script.Statements.Single());
            // The named arguments are passed as parsed from the script.
            return ScriptEngineStandIn.ExecuteOperationAsync(action.ActionName.FullName, action.NamedArguments.ToDictionary(a => a.Key, a => a.Value), context);
        }
        private static Task ReleaseAsync(string role, StandInExecutionContext context)
            => ScriptEngineStandIn.ExecuteOperationAsync("Release-Server", new Dictionary<string, string> { ["Role"] = role, ["Server"] = "$Acquired" }, context);
        /// <summary>
        /// Null when the variable has never been set.
        /// </summary>
        private static string Acquired(StandInExecutionContext context) => context.TryGetVariableValue(RuntimeVariableName.Parse("$Acquired"))?.AsString();

        [Fact]
        public async Task PoolOfTwo_AcquiredWaitedOnAndReleased()
        {
            var role = Unique("pool");
            int roleId = DB.ServerRoles_CreateOrUpdateServerRole(role).Value;
            var names = new[] { Unique("a-srv"), Unique("b-srv") };
            foreach (var name in names)
                DB.Servers_CreateOrUpdateServer(name, "M", roleId.ToString(), null, "<Agent />");

            var log = new ListLog();
            var first = NewContext(log);
            var second = NewContext();
            var third = NewContext();
            await AcquireAsync(role, first);
            await AcquireAsync(role, second);
            // Servers go out in name order, first free server to the first caller.
            Assert.Equal(names, new[] { Acquired(first), Acquired(second) });
            Assert.Contains(log.Messages, m => m.Message == "Setting $Acquired output variable...");

            // Acquiring again in the same execution gives the server it holds.
            await AcquireAsync(role, first);
            Assert.Equal(names[0], Acquired(first));

            // Both servers are held, so the third execution waits. The 300 ms delay only shows
            // that it has not finished yet.
            var waiting = AcquireAsync(role, third);
            await Task.Delay(300);
            Assert.False(waiting.IsCompleted);

            // $AcquiredServers lists the servers held for the role across all executions.
            var acquired = await ScriptEngineStandIn.EvaluateFunctionAsync("AcquiredServers", new[] { role }, first);
            Assert.Equal(names, acquired.AsEnumerable().Select(v => v.AsString()));

            await ReleaseAsync(role, first);
            // Releasing the first execution's server hands it to the waiting third.
            await waiting;
            Assert.Equal(names[0], Acquired(third));

            // A run holding the later server gets that one again while the earlier one is free.
            ResourcePoolManager.Instance.ReleaseAllForExecution(third.ExecutionId);
            // Names[0] is free at this point, yet the second execution gets back the server it
            // already holds.
            await AcquireAsync(role, second);
            Assert.Equal(names[1], Acquired(second));

            ResourcePoolManager.Instance.ReleaseAllForExecution(second.ExecutionId);
            // All three executions have released by now, so the role has no acquisitions left.
            Assert.Empty(ResourcePoolManager.Instance.GetAcquisitionsForRole(role));
        }

        [Fact]
        public async Task Release_WithoutPool_IsLoggedAndEmptyRole_Throws()
        {
            var log = new ListLog();
            var context = NewContext(log);
            context.SetVariableValue(RuntimeVariableName.Parse("$Acquired"), "nothing");
            var role = Unique("empty");
            DB.ServerRoles_CreateOrUpdateServerRole(role);
            DB.Servers_CreateOrUpdateServer("nothing", "M", null, null, "<Agent />");

            // Releasing with no acquisitions for the role logs an error instead of throwing.
            await ReleaseAsync(role, context);
            Assert.Contains(log.Errors, e => e.Contains("There are no acquisitions for the specified role " + role));

            // The server "nothing" has no role, so the pool for this role is empty and acquiring
            // throws.
            var ex = await Assert.ThrowsAsync<System.InvalidOperationException>(() => AcquireAsync(role, context));
            Assert.Equal("The specified server pool has no servers.", ex.Message);
        }
    }
}

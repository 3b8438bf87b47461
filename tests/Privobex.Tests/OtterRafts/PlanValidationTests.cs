using System.Linq;
using System.Threading.Tasks;
using Inedo.ExecutionEngine;
using Inedo.ExecutionEngine.Parser;
using Privobex.Extensibility;
using Privobex.Extensibility.Configurations;
using Privobex.Extensibility.Operations;
using Privobex.Otter.Plans;
using Xunit;

namespace Privobex.Tests.OtterRafts
{
    /// <summary>
    /// Registered so the compiler knows these names. Ensure-Thing must be called with its
    /// namespace, while PreferUnqualified lets Collect-Things be called bare. The second test shows
    /// bare "Ensure-Thing" is unknown.
    /// </summary>
    [ScriptAlias("Ensure-Thing")]
    [ScriptNamespace("RaftTest")]
    public sealed class EnsureThingTestOperation : ExecuteOperation
    {
        public override Task ExecuteAsync(IOperationExecutionContext context) => Task.CompletedTask;
    }

    [ScriptAlias("Collect-Things")]
    [ScriptNamespace("RaftTest", PreferUnqualified = true)]
    public sealed class CollectThingsTestOperation : CollectOperation
    {
        public override Task<PersistedConfiguration> CollectConfigAsync(IOperationCollectionContext context) => Task.FromResult<PersistedConfiguration>(null);
    }

    /// <summary>Subscribes the plan validator to the compiler once for the test run.</summary>
    internal static class PlanValidator
    {
        private static readonly object sync = new object();
        private static bool initialized;

        /// <summary>
        /// The lock keeps two test classes constructed at once from subscribing twice. The flag is
        /// set inside the lock, after Initialize.
        /// </summary>
        public static void EnsureInitialized()
        {
            lock (sync)
            {
                if (!initialized)
                    GlobalOtterPlanValidator.Initialize();
                initialized = true;
            }
        }
    }

    public class PlanValidationTests
    {
        /// <summary>
        /// Every instance calls this, but only the first subscribes.
        /// </summary>
        public PlanValidationTests() => PlanValidator.EnsureInitialized();

        [Fact]
        public void ValidPlan_CompilesIntoStatements_AndItsFlagsAreRead()
        {
            // "a; b" is quoted so the semicolon does not end the statement. Collect-Things goes
            // bare because its namespace is preferred unqualified.
            var output = Compiler.Compile(@"
# nightly
for server web1
{
    with executionPolicy = always, isolation, credentials = Ops::deploy
    {
        RaftTest::Ensure-Thing Name: ""a; b"", Exists: true;
        Collect-Things;
        Acquire-Server Role: build;
    }
}
foreach role in @(web, db) { await; }");

            Assert.Empty(output.Errors);
            var server = Assert.IsType<SetContextStatement>(output.Script.Statements[0]);
            Assert.Equal("web1", server.ContextValue);
            var directive = Assert.IsType<ExecutionDirectiveStatement>(server.Body.Statements.Single());
            // "always" maps to AlwaysExecute.
            Assert.Equal(ExecutionPolicy.AlwaysExecute, directive.GetExecutionPolicy());
            Assert.True(directive.Isolation());
            Assert.Equal("Ops::deploy", directive.Credentials());
            var action = Assert.IsType<ActionStatement>(directive.Body.Statements[0]);
            Assert.Equal("RaftTest::Ensure-Thing", action.ActionName.FullName);
            Assert.Equal("a; b", action.NamedArguments["Name"]);
            Assert.IsType<ContextIterationStatement>(output.Script.Statements[1]);
        }

        [Fact]
        public void InvalidPlan_ReportsEachBadContextPolicyAndOperation_AndHasNoScript()
        {
            var output = Compiler.Compile(@"
for widget w1 { with executionPolicy = sometimes { RaftTest::Missing-Thing; } }
with executionPolicy { Ensure-Thing; PSEval; }
foreach environment in @(a) { }");

            // Any error leaves Script null.
            Assert.Null(output.Script);
            // Compilation goes on past the first error: every bad statement is reported, in source
            // order.
            Assert.Equal(new[]
            {
                "Invalid context \"widget\" in \"for\" statement. Valid contexts are \"server\" or \"directory\" or \"role\"",
                "ExecutionPolicy sometimes is invalid. Valid values are \"OnChange\" or \"always\"",
                "Unknown operation \"RaftTest::Missing-Thing\".",
                "ExecutionPolicy flag requires a value to be specified. Valid values are \"OnChange\" or \"always\"",
                "Unknown operation \"Ensure-Thing\".",
                "Unknown operation \"PSEval\".",
                "Invalid context \"environment\" in \"for\" statement. Valid contexts are \"server\" or \"directory\" or \"role\""
            }, output.Errors.Select(e => e.Message));

            // An unknown policy value gives null rather than throwing.
            Assert.Null(new ExecutionDirectiveStatement(new System.Collections.Generic.Dictionary<string, string> { ["executionPolicy"] = "never" }, new ScopedStatementBlock(null)).GetExecutionPolicy());
            // A "for server" without a name is an error.
            Assert.NotEmpty(Compiler.Compile("for server { }").Errors);
        }
    }
}

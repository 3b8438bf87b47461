using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Inedo.ExecutionEngine;
using Inedo.ExecutionEngine.Executer;
using Privobex.Otter.Extensions.Agents.Local;
using Privobex.Tests.Otter;
using Xunit;
using static Privobex.Tests.OtterAgents.OtterAgentsData;

namespace Privobex.Tests.OtterAgents
{
    /// <summary>
    /// $CredentialProperty, $SecureCredentialProperty, $GetCredentials and $PSEval evaluated as
    /// the engine calls them.
    /// </summary>
    [Collection(OtterDatabaseCollection.Name)]
    public class VariableFunctionTests
    {
        private static async Task<string> EvaluateAsync(string function, params string[] args) => (await ScriptEngineStandIn.EvaluateFunctionAsync(function, args, NewContext())).AsString();

        [Fact]
        public async Task CredentialProperty_ReadsPlainProperties_AndEncryptedOnlyWhenAllowed()
        {
            var locked = StoreCredentials("deploy", "s3cret", false);
            Assert.Equal("deploy", await EvaluateAsync("CredentialProperty", "UsernamePassword::" + locked, "username"));
            var ex = await Assert.ThrowsAsync<ExecutionFailureException>(() => EvaluateAsync("CredentialProperty", "UsernamePassword::" + locked, "Password"));
            Assert.Contains("not configured to allow access to encrypted values", ex.Message);
            await Assert.ThrowsAsync<ExecutionFailureException>(() => EvaluateAsync("CredentialProperty", "UsernamePassword::nobody-" + Guid.NewGuid(), "UserName"));
            await Assert.ThrowsAsync<ExecutionFailureException>(() => EvaluateAsync("CredentialProperty", "::", "UserName"));

            var open = StoreCredentials("deploy", null, true);
            Assert.Equal("", await EvaluateAsync("CredentialProperty", "UsernamePassword::" + open, "Password"));
        }

        [Fact]
        public async Task SecureCredentialProperty_DecryptsWhenAllowed()
        {
            var open = StoreCredentials("svc", "pa55", true);
            Assert.Equal("pa55", await EvaluateAsync("SecureCredentialProperty", open, "Password"));
            Assert.Equal("svc", await EvaluateAsync("SecureCredentialProperty", "UsernamePassword::" + open, "UserName"));

            var locked = StoreCredentials("svc", "pa55", false);
            await Assert.ThrowsAsync<ExecutionFailureException>(() => EvaluateAsync("SecureCredentialProperty", locked, "Password"));
            await Assert.ThrowsAsync<ExecutionFailureException>(() => EvaluateAsync("SecureCredentialProperty", open, "NoSuchProperty"));
            await Assert.ThrowsAsync<ExecutionFailureException>(() => EvaluateAsync("SecureCredentialProperty", "missing-" + Guid.NewGuid(), "UserName"));
        }

        [Fact]
        public async Task GetCredentials_ReturnsPropertyOrEmpty()
        {
            var name = StoreCredentials("legacy", "x", false);
            Assert.Equal("legacy", await EvaluateAsync("GetCredentials", "UsernamePassword::" + name, "UserName"));
            Assert.Equal("", await EvaluateAsync("GetCredentials", "UsernamePassword::" + name, "Nothing"));
            Assert.Equal("", await EvaluateAsync("GetCredentials", "UsernamePassword::" + name, "Password"));
            Assert.Equal("", await EvaluateAsync("GetCredentials", "UsernamePassword::missing-" + Guid.NewGuid(), "UserName"));
        }

        [Fact]
        public async Task PSEval_RunsTheScriptOnTheAgent()
        {
            // PowerShell does not run here: a stand-in executable echoes the script it is given.
            var fake = Path.Combine(Path.GetTempPath(), "fake-pwsh-" + Guid.NewGuid().ToString("N"));
            File.WriteAllText(fake, "#!/bin/sh\ncat\necho\n");
            TestHost.Run("chmod", "755 " + fake);
            Environment.SetEnvironmentVariable("PRIVOBEX_POWERSHELL_EXE", fake);
            try
            {
                var context = NewContext();
                context.Agent = new LocalAgent();
                context.SetVariableValue(RuntimeVariableName.Parse("$Year"), "2026");

                var single = await ScriptEngineStandIn.EvaluateFunctionAsync("PSEval", new[] { "(Get-Date).year + 1" }, context);
                Assert.Equal("(Get-Date).year + 1", single.AsString());

                var vector = await ScriptEngineStandIn.EvaluateFunctionAsync("PSEval", new[] { "$Year + 1" }, context);
                Assert.Equal(new[] { "$Year = '2026'", "$Year + 1" }, vector.AsEnumerable().Select(v => v.AsString()));

                await Assert.ThrowsAsync<NotSupportedException>(() => ScriptEngineStandIn.EvaluateFunctionAsync("PSEval", new[] { "1" }, null));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PRIVOBEX_POWERSHELL_EXE", null);
                File.Delete(fake);
            }
        }
    }
}

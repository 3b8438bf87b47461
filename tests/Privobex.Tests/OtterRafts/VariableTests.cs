using System.Linq;
using System.Threading.Tasks;
using Inedo.ExecutionEngine;
using Inedo.ExecutionEngine.Executer;
using Privobex.Data;
using Privobex.Otter.Data;
using Privobex.Otter.Variables;
using Privobex.Tests.Otter;
using Xunit;
using static Privobex.Tests.TestHost;

namespace Privobex.Tests.OtterRafts
{
    [Collection(OtterDatabaseCollection.Name)]
    public class VariableTests
    {
        [Fact]
        public async Task CascadedVariable_IsTheMostSpecificScopeThatApplies()
        {
            var name = Unique("level");
            int envId = DB.Environments_CreateOrUpdateEnvironment(Unique("env"), null, null).Value;
            int roleId = DB.ServerRoles_CreateOrUpdateServerRole(Unique("role")).Value;
            int serverId = DB.Servers_CreateOrUpdateServer(Unique("srv"), "M", roleId.ToString(), envId.ToString(), "<Agent />", true).Value;
            // When no scope id is passed, the variable is global.
            void Set(string value, int? server = null, int? env = null, int? role = null) =>
                DB.Variables_CreateOrUpdateVariable(name, "S", PrivobexLib.UTF8Encoding.GetBytes(value), server, env, role, false, true);
            Set("global");
            Set("env", env: envId);
            Set("role", role: roleId);
            Set("server", server: serverId);

            // The most specific scope that applies wins: server, then role, then environment, then
            // global. A null id leaves that scope out.
            Assert.Equal("server", OtterVariable.GetCascadedVariable(name, serverId, envId, roleId).UnprocessedValue);
            Assert.Equal(OtterVariableScope.Server, OtterVariable.GetCascadedVariable(name, serverId, envId, roleId).Scope);
            Assert.Equal("role", OtterVariable.GetCascadedVariable(name, null, envId, roleId).UnprocessedValue);
            Assert.Equal("env", OtterVariable.GetCascadedVariable(name, null, envId).UnprocessedValue);
            Assert.Equal("global", OtterVariable.GetCascadedVariable(name).UnprocessedValue);
            // An unknown name yields null, not an exception.
            Assert.Null(OtterVariable.GetCascadedVariable(Unique("none")));

            var list = Unique("hosts");
            // The stored text "@(web1, web2)" is parsed into a two-item vector when it is read.
            DB.Variables_CreateOrUpdateVariable(list, "V", PrivobexLib.UTF8Encoding.GetBytes("@(web1, web2)"), Environment_Id: envId, EvaluateVariables_Indicator: true);
            var hosts = OtterVariable.GetVariablesForScope(environmentId: envId).Single(v => v.Name.Name == list);
            Assert.Equal(RuntimeValueType.Vector, hosts.Value.ValueType);
            Assert.Equal(new[] { "web1", "web2" }, hosts.Value.AsEnumerable().Select(v => v.AsString()));
            Assert.False(hosts.HasMultipleScopes);

            // The callback's result replaces the value: reversing gives "@(web2, web1)".
            await hosts.ExpandValueAsync(v => new ValueTask<RuntimeValue>(new RuntimeValue(v.AsEnumerable().Reverse())));
            Assert.Equal("@(web2, web1)", hosts.Value.ToString());
            // Expanding the same variable again from inside its own expansion throws "references
            // itself" rather than recursing.
            var error = await Assert.ThrowsAsync<VariableEvaluationException>(() => hosts.ExpandValueAsync(async v =>
            {
                await hosts.ExpandValueAsync(w => new ValueTask<RuntimeValue>(w));
                return v;
            }));
            Assert.Contains("references itself", error.Message);
        }

        [Fact]
        public void InputData_TakesItsTypeFromTheValue()
        {
            // The sigil given in the name is ignored, and the type comes from the value. "@("
            // gives a vector ("V", "@name"), "%(" a map ("M", "%name"), and anything else a scalar
            // ("S", "$name").
            var list = VariableInputData.Parse("$hosts", "@(a, b)");
            Assert.Equal("@hosts", list.Name.ToString());
            Assert.Equal("V", list.VariableTypeCode);
            Assert.Equal("@(a, b)", PrivobexLib.UTF8Encoding.GetString(list.Value));

            var map = VariableInputData.Parse("limits", "%(cpu: 2, mem: @(1, 2))");
            Assert.Equal("%limits", map.Name.ToString());
            Assert.Equal("M", map.VariableTypeCode);

            var scalar = VariableInputData.Parse("%name", "plain (text)");
            Assert.Equal("$name", scalar.Name.ToString());
            Assert.Equal("S", scalar.VariableTypeCode);
            // An empty value gives null. An unclosed list throws FormatException.
            Assert.Null(VariableInputData.Parse("empty", ""));
            Assert.Throws<System.FormatException>(() => VariableInputData.Parse("bad", "@(a, b"));
        }
    }
}

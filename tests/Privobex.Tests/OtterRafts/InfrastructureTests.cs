using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Privobex.Otter.Data;
using Privobex.Otter.Environments;
using Privobex.Otter.Extensions.ListVariableSources;
using Privobex.Otter.Infrastructure;
using Privobex.Tests.Otter;
using Xunit;
using static Privobex.Tests.TestHost;

namespace Privobex.Tests.OtterRafts
{
    [Collection(OtterDatabaseCollection.Name)]
    public class InfrastructureTests
    {
        [Fact]
        public async Task Infrastructure_IsExportedToJson_AndReadBack()
        {
            var prod = Unique("prod");
            var prodEast = Unique("prod-east");
            var baseRole = Unique("base");
            var webRole = Unique("web");
            var server = Unique("srv");
            int prodId = DB.Environments_CreateOrUpdateEnvironment(prod, null, null).Value;
            int eastId = DB.Environments_CreateOrUpdateEnvironment(prodEast, null, prodId).Value;
            int baseId = DB.ServerRoles_CreateOrUpdateServerRole(baseRole).Value;
            int webId = DB.ServerRoles_CreateOrUpdateServerRole(webRole, null, null, null, baseId.ToString()).Value;
            // Roles are passed as a comma-separated list of ids, the environment as an id string.
            int serverId = DB.Servers_CreateOrUpdateServer(server, "M", $"{baseId},{webId}", eastId.ToString(), "<Agent />", true).Value;
            DB.Variables_CreateOrUpdateVariable("port", "S", PrivobexLib.UTF8Encoding.GetBytes("8080"), Server_Id: serverId, Sensitive_Indicator: true);
            DB.Variables_CreateOrUpdateVariable("hosts", "V", PrivobexLib.UTF8Encoding.GetBytes("@(a, b)"), Environment_Id: prodId);
            DB.Variables_CreateOrUpdateVariable("limits", "M", PrivobexLib.UTF8Encoding.GetBytes("%(cpu: 2)"), ServerRole_Id: webId);

            var exported = new AllInfrastructureJsonModel(DB.Infrastructure_GetInfrastructure());
            var json = exported.ToString();
            var imported = JsonConvert.DeserializeObject<AllInfrastructureJsonModel>(json);

            // The round trip must compare equal, so the model compares by value.
            Assert.Equal(exported, imported);
            var s = imported.Servers.Single(x => x.Name == server);
            // Role order is not kept, so both sides are sorted.
            Assert.Equal(new[] { baseRole, webRole }.OrderBy(n => n), s.Roles.OrderBy(n => n));
            Assert.Equal(new[] { prodEast }, s.Environments);
            Assert.True(s.Variables["port"].Sensitive);
            Assert.Equal("8080", s.Variables["port"].Value);
            Assert.Equal(prod, imported.Environments.Single(e => e.Name == prodEast).ParentEnvironmentName);
            Assert.Equal("V", imported.Environments.Single(e => e.Name == prod).Variables["hosts"].TypeCode);
            Assert.Equal(new[] { baseRole }, imported.Roles.Single(r => r.Name == webRole).Dependencies);

            // A self-contained subset: every environment, parent and role the server refers to is
            // included. Otherwise ValidateForImport throws, as in the next test.
            var mine = new AllInfrastructureJsonModel
            {
                Servers = new[] { s },
                Environments = imported.Environments.Where(e => e.Name == prod || e.Name == prodEast).ToArray(),
                Roles = imported.Roles.Where(r => r.Name == baseRole || r.Name == webRole).ToArray()
            };
            mine.ValidateForImport();

            Assert.Contains(prod, await new EnvironmentListVariableSource().EnumerateListValuesAsync(null));
            // Limiting to the child environment lists the server placed directly in it.
            Assert.Equal(new[] { server }, await new ServerListVariableSource { LimitToEnvironmentName = prodEast }.EnumerateListValuesAsync(null));
        }

        [Fact]
        public void ImportValidation_RejectsUnknownReferencesDuplicatesAndBadValues()
        {
            // Each case is the smallest JSON that fails validation, and the message is checked
            // exactly.
            string Error(string json) => Assert.Throws<InvalidOperationException>(() => JsonConvert.DeserializeObject<AllInfrastructureJsonModel>(json).ValidateForImport()).Message;

            Assert.Equal("Unknown environment \"qa\" specified in server s1.", Error("{\"servers\":[{\"name\":\"s1\",\"environments\":[\"qa\"]}]}"));
            Assert.Equal("Unknown role \"db\" specified in server s1.", Error("{\"servers\":[{\"name\":\"s1\",\"roles\":[\"db\"]}]}"));
            // Names compare case-insensitively, and the error quotes the later duplicate as
            // written.
            Assert.Equal("Duplicate environment: QA", Error("{\"environments\":[{\"name\":\"qa\"},{\"name\":\"QA\"}]}"));
            Assert.Equal("Environment qa cannot be its own parent.", Error("{\"environments\":[{\"name\":\"qa\",\"parentName\":\"QA\"}]}"));
            Assert.Equal("Unknown parent environment \"prod\" specified in environment qa.", Error("{\"environments\":[{\"name\":\"qa\",\"parentName\":\"prod\"}]}"));
            // Values are parsed by their type code, so an unclosed list fails. Only the prefix is
            // checked because parser detail follows the colon.
            Assert.StartsWith("Invalid variable value for v=@(a: ", Error("{\"roles\":[{\"name\":\"r\",\"variables\":{\"v\":{\"value\":\"@(a\",\"type\":\"V\"}}}]}"));
            Assert.Equal("Invalid characters in name: s 1", Error("{\"servers\":[{\"name\":\"s 1\"}]}"));
        }

        [Fact]
        public void EnvironmentTree_OfThreeLevels_NestsEachEnvironmentUnderItsParent()
        {
            var top = Unique("global");
            var middle = Unique("region");
            var leaf = Unique("site");
            int topId = DB.Environments_CreateOrUpdateEnvironment(top, null, null).Value;
            int middleId = DB.Environments_CreateOrUpdateEnvironment(middle, null, topId).Value;
            int leafId = DB.Environments_CreateOrUpdateEnvironment(leaf, null, middleId).Value;

            var tree = EnvironmentTree.Create();

            // Root has depth 0. Top-level environments are its children at depth 1, and each level
            // down adds one.
            var topNode = Assert.Single(tree.Root.Children, n => n.Environment.Environment_Id == topId);
            Assert.Equal(0, tree.Root.Depth);
            Assert.Equal(1, topNode.Depth);
            var middleNode = Assert.Single(topNode.Children);
            Assert.Equal(middle, middleNode.Environment.Environment_Name);
            Assert.Equal(2, middleNode.Depth);
            var leafNode = Assert.Single(middleNode.Children);
            Assert.Same(leafNode, tree.TryGetNode(leafId));
            Assert.Equal(3, leafNode.Depth);
            Assert.Empty(leafNode.Children);
            // An unknown id gives null rather than throwing.
            Assert.Null(tree.TryGetNode(-1));
            Assert.DoesNotContain(tree.Root.Children, n => n.Environment.Environment_Id == leafId);
        }
    }
}

/*
 * Provides a list-valued script function that returns the names of the servers currently acquired
 * for a role. It asks the shared ResourcePoolManager for that role's acquisitions.
 */
using System.Collections;
using System.ComponentModel;
using System.Linq;
using Inedo.Documentation;
using Privobex.Extensibility;
using Privobex.Extensibility.VariableFunctions;
using Privobex.Otter.Execution.ResourcePools;

namespace Privobex.Otter.Extensibility.VariableFunctions.Servers
{
    [ScriptAlias("AcquiredServers")]
    [Description("list of all of the servers acquired for a specified role")]
    [Tag("servers")]
    public sealed class AcquiredServersVariableFunction : VectorVariableFunction
    {
        [DisplayName("roleName")]
        [Description("The name of the server role.")]
        [VariableFunctionParameter(0)]
        public string Role { get; set; }

        protected override IEnumerable EvaluateVector(IVariableFunctionContext context)
        {
            // Projects each acquisition to its name; the sequence is lazy and is enumerated only
            // when the caller reads it.
            return ResourcePoolManager.Instance.GetAcquisitionsForRole(this.Role).Select(s => s.Name);
        }
    }
}

/*
 * Supplies a dynamic list variable with every environment name returned by the environments query,
 * in the order the database returns them, and describes itself with a fixed text.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Inedo.Documentation;
using Privobex.Extensibility.VariableTemplates;
using Privobex.Otter.Data;

namespace Privobex.Otter.Extensions.ListVariableSources
{
    [DisplayName("Environments")]
    [Description("All environments configured in Otter")]
    public sealed class EnvironmentListVariableSource : DynamicListVariableType
    {
        public async override Task<IEnumerable<string>> EnumerateListValuesAsync(VariableTemplateContext context)
        {
            var environments = await DB.Environments_GetEnvironmentsAsync();

            return environments.Select(e => e.Environment_Name);
        }

        public override RichDescription GetDescription()
        {
            return new RichDescription("All environments configured in Otter");
        }
    }
}

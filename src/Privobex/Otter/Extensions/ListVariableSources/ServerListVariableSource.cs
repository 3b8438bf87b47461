/*
 * Supplies a dynamic list variable with server names from a server search, optionally filtered by
 * the environment name in LimitToEnvironmentName. The editor suggests values for that property
 * from all environment names, and GetDescription reflects whether a limit is set.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Inedo.Documentation;
using Privobex.Extensibility;
using Privobex.Extensibility.VariableTemplates;
using Privobex.Otter.Data;
using Inedo.Serialization;
using Privobex.Web;

namespace Privobex.Otter.Extensions.ListVariableSources
{
    [DisplayName("Servers")]
    [Description("Servers configured in Otter, optionally filtered by one or more environments")]
    public sealed class ServerListVariableSource : DynamicListVariableType
    {
        /// <summary>
        /// Passed unchanged as the environment-names filter of the server search; leaving it empty
        /// shows the "All environments" placeholder.
        /// </summary>
        [Persistent]
        [DisplayName("Limit to Environment")]
        [SuggestableValue(typeof(EnvironmentNameSuggestionProvider))]
        [PlaceholderText("All environments")]
        public string LimitToEnvironmentName { get; set; }
        
        public async override Task<IEnumerable<string>> EnumerateListValuesAsync(VariableTemplateContext context)
        {
            var environment = LimitToEnvironmentName;
            
            // Only the Server_Name column of the extended server rows is used.
            var servers = (await DB.Servers_SearchServersAsync(In_Environment_NamesCsv: environment)).Servers_Extended;

            return servers.Select(server => server.Server_Name);
        }

        public override RichDescription GetDescription()
        {
            // Null and empty both fail this check, so either gives the all-environments
            // description.
            if (this.LimitToEnvironmentName?.Length > 0)
            {
                return new RichDescription("Servers in ", new ListHilite(LimitToEnvironmentName), " environments.");
            }
            else
            {
                return new RichDescription("Servers in all environments.");
            }
        }

        /// <summary>
        /// Provides suggestions for the limit field by listing every environment name from the
        /// database.
        /// </summary>
        private class EnvironmentNameSuggestionProvider : ISuggestionProvider
        {
            async Task<IEnumerable<string>> ISuggestionProvider.GetSuggestionsAsync(IComponentConfiguration config)
            {
                return (await DB.Environments_GetEnvironmentsAsync().ConfigureAwait(false)).Select(e => (string)e.Environment_Name);
            }
        }
    }
}

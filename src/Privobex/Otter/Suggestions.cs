/*
 * Supplies suggestion lists: one provider returns the names of all rafts and the other the names
 * of all server roles, each read asynchronously from the database.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privobex.Extensibility;
using Privobex.Otter.Data;

namespace Privobex.Otter
{

    internal sealed class RaftNameSuggestionProvider : ISuggestionProvider
    {
        /// <summary>
        /// Implemented explicitly, so it is reachable only through ISuggestionProvider.
        /// </summary>
        async Task<IEnumerable<string>> ISuggestionProvider.GetSuggestionsAsync(IComponentConfiguration config) => (from r in await DB.Rafts_GetRaftsAsync().ConfigureAwait(false) select r.Raft_Name);
    }

    internal sealed class ServerRoleNameSuggestionProvider : ISuggestionProvider
    {
        public async Task<IEnumerable<string>> GetSuggestionsAsync(IComponentConfiguration config) => (await DB.ServerRoles_GetServerRolesSlimAsync().ConfigureAwait(false)).Select(a => a.ServerRole_Name);
    }
}

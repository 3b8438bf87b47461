/*
 * Extension methods over server and raft rows. They check which agent configuration type a server
 * holds, build a raft identifier from a raft row, and test whether a raft is the default raft by
 * its name. They also deconstruct a server query result into its server row, its role links and
 * its environments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privobex.Data;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Otter.Data;
using Privobex.Otter.Extensions.Agents;
using Privobex.Otter.Extensions.Agents.Local;
using Privobex.Otter.Rafts;
using Inedo.Security;
using Inedo.Serialization;
using Privobex.Otter.Data.Tables;

namespace Privobex.Otter.Data
{
    public static class Extensions
    {
        public static bool HasNullAgent(this IServer raft) => Persistence.IsExactType<NullAgent>(raft.Agent_Configuration);
        public static bool HasLocalAgent(this IServer raft) => Persistence.IsExactType<LocalAgent>(raft.Agent_Configuration);

        public static RaftId RaftId(this Tables.Rafts raft) => new RaftId(raft.Raft_Id, raft.Raft_Name);
    
        public static bool IsDefaultRaft(this Tables.Rafts raft)
        {
            // The name comparison ignores case. A null raft is not dereferenced; it supplies a
            // null name to the comparison instead of throwing.
            return string.Equals(raft?.Raft_Name, RaftRepository2.DefaultName, StringComparison.OrdinalIgnoreCase);
        }

        public static void Deconstruct(this DB.Outputs.Servers_GetServer s, out Tables.Servers_Extended server, out IList<ServerRoleServers_Extended> roles, out IList<Environments_Slim> environments)
        {
            if (s == null)
                throw new ArgumentNullException(nameof(s));

            // Only the first row is used, and server is null when the result holds no rows.
            server = s.Servers_Extended.FirstOrDefault();
            roles = s.ServerRoleServers_Extended;
            environments = s.Environments_Slim;
        }
    }
}

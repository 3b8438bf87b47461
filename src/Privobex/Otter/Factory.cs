/*
 * Turns stored database rows into live extension objects: user directories, resource credentials,
 * agents and raft repositories are each rebuilt by deserializing the persisted XML held in the
 * row. Raft lookups come in several overloads that all lead to CreateRaft(Rafts), which also
 * handles rows with no saved configuration. The id-based overloads first fetch the row through DB
 * and then hand it to the row-based overload.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Privobex.Extensibility.Agents;
using Privobex.Extensibility.Credentials;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Extensibility.UserDirectories;
using Privobex.Otter.Data;
using Privobex.Otter.Extensions.RaftRepositories;
using Privobex.Otter.Rafts;
using Privobex.Otter.Users;

namespace Privobex.Otter
{
    public static class Factory
    {
        public static UserDirectory CreateUserDirectory(Privobex.Otter.Data.Tables.UserDirectories d)
        {
            if (d == null)
                throw new ArgumentNullException(nameof(d));

            return Inedo.Serialization.Persistence.DeserializeFromPersistedObjectXml<UserDirectory>(d.UserDirectory_Configuration, true);
        }
        public static UserDirectory CreateUserDirectory(int userDirectoryId)
        {
            // Loads every directory and picks the one whose id matches, so an unknown id yields
            // null rather than an exception.
            var dir = DB.UserDirectories_GetDirectories().FirstOrDefault(d => d.UserDirectory_Id == userDirectoryId);
            return dir != null ? CreateUserDirectory(dir) : null;
        }
        public static ResourceCredentials CreateResourceCredentials(Privobex.Otter.Data.Tables.Credentials_Extended c)
        {
            if (c == null)
                throw new ArgumentNullException(nameof(c));

            return Inedo.Serialization.Persistence.DeserializeFromPersistedObjectXml<ResourceCredentials>(c.Configuration_Xml, true);
        }
        public static Agent CreateAgent(Privobex.Otter.Data.Tables.Servers_Extended s)
        {
            if (s == null)
                throw new ArgumentNullException(nameof(s));

            return Inedo.Serialization.Persistence.DeserializeFromPersistedObjectXml<Privobex.Extensibility.Agents.Agent>(s.Agent_Configuration, true);
        }

        public static RaftRepository2 CreateDefaultRaft()
        {
            // The default id is cast to its name and resolved through CreateRaft(string), which in
            // turn converts it to an id and goes to the database.
            if (!RaftId.DefaultRaftId.Valid)
                throw new InvalidOperationException("There is no default raft.");

            return CreateRaft((string)RaftId.DefaultRaftId);
        }
        public static RaftRepository2 CreateRaft(Privobex.Otter.Data.Tables.Rafts r)
        {
            if (r == null)
                throw new ArgumentNullException(nameof(r));

            RaftRepository2 result;
            // A null, empty or whitespace configuration yields a DatabaseRaftRepository for the
            // row's id; anything else is deserialized as the stored repository type.
            if (string.IsNullOrWhiteSpace(r.Raft_Configuration))
                result = new DatabaseRaftRepository(r.Raft_Id);
            else
                result = Inedo.Serialization.Persistence.DeserializeFromPersistedObjectXml<RaftRepository2>(r.Raft_Configuration, true);

            // Id and name always come from the row, overriding whatever values the deserialized
            // XML carried.
            result.RaftId = r.Raft_Id;
            result.RaftName = r.Raft_Name;
            return result;
        }
        public static RaftRepository2 CreateRaft(int raftId)
        {
            var raft = DB.Rafts_GetRaft(raftId);
            if (raft == null)
                return null;

            return CreateRaft(raft);
        }
        public static async Task<RaftRepository2> CreateRaftAsync(RaftId raftId)
        {
            var raft = await DB.Rafts_GetRaftAsync(raftId.Id).ConfigureAwait(false);
            // Unlike CreateRaft(int), there is no null check here: if the lookup yields null,
            // CreateRaft(Rafts) throws ArgumentNullException.
            return CreateRaft(raft);
        }
        public static RaftRepository2 CreateRaft(string raftName) => CreateRaft(new RaftId(raftName).Id);
    }
}

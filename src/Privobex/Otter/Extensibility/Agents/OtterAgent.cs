using System;
using System.Security;
using Inedo.Documentation;
using Privobex.Extensibility.Agents;
using Privobex.Otter.Data;
using Privobex.Otter.Data.Tables;
using Inedo.Serialization;

namespace Privobex.Otter.Extensibility.Agents
{
    /// <summary>
    /// Base for agents restored from a server's stored configuration; Simulated and ServerId are
    /// set by the Create factories after deserialization.
    /// </summary>
    public abstract class OtterAgent : Agent
    {
        protected OtterAgent()
        {
        }

        protected OtterAgent(bool simulated)
        {
            this.Simulated = simulated;
        }

        public virtual bool Simulated { get; private set; }

        public int ServerId { get; private set; }

        /// <summary>
        /// Gets a value indicating whether isolated process execution is supported on this agent.
        /// </summary>
        public virtual bool SupportsIsolation => false;

        /// <summary>
        /// Gets a value indicating whether authenticated impersonation is supported on this agent.
        /// </summary>
        public virtual bool SupportsImpersonation => false;

        public static OtterAgent Create(string serverName)
        {
            return Create(serverName, false);
        }

        /// <summary>
        /// Returns or creates an agent based on a server's agent configuration.
        /// </summary>
        public static OtterAgent Create(string serverName, bool simulated)
        {
            if (string.IsNullOrEmpty(serverName))
                throw new ArgumentNullException(nameof(serverName));

            // The lookup is by name only, so the ID argument is null.
            var server = DB.Servers_GetServerSlim(null, serverName);
            if (server == null)
                throw new InvalidOperationException("Server " + serverName + " does not exist.");
            return Create(server, simulated);
        }
        public static OtterAgent Create(int serverId)
        {
            return Create(serverId, false);
        }
        public static OtterAgent Create(int serverId, bool simulated)
        {
            var server = DB.Servers_GetServerSlim(serverId, null);
            if(server == null)
                throw new InvalidOperationException($"Server (ID={serverId}) does not exist.");
            return Create(server, simulated);
        }

        /// <summary>
        /// Returns an agent based on a known server's information
        /// </summary>
        public static OtterAgent Create(Servers_Extended serverInfo)
        {
            return Create(serverInfo, false);
        }
        /// <summary>
        /// Returns an agent based on a known server's information
        /// </summary>
        public static OtterAgent Create(Servers_Extended serverInfo, bool simulated)
        {
            if (serverInfo == null)
                throw new ArgumentNullException(nameof(serverInfo));

            // The stored XML names the concrete agent type, so the result can be any OtterAgent
            // subclass.
            var agent = Persistence.DeserializeFromPersistedObjectXml<OtterAgent>(serverInfo.Agent_Configuration, true);
            // Assigned after deserialization so the caller's flag always replaces any stored
            // value.
            agent.Simulated = simulated;
            agent.ServerId = serverInfo.Server_Id;
            return agent;
        }
        /// <summary>
        /// Same steps as the Servers_Extended overload; the two must stay in step if either
        /// changes.
        /// </summary>
        public static OtterAgent Create(Servers_Slim serverInfo, bool simulated)
        {
            if (serverInfo == null)
                throw new ArgumentNullException(nameof(serverInfo));

            var agent = Persistence.DeserializeFromPersistedObjectXml<OtterAgent>(serverInfo.Agent_Configuration, true);
            agent.Simulated = simulated;
            agent.ServerId = serverInfo.Server_Id;
            return agent;
        }

        /// <summary>
        /// Returns a rich description for a WebEditor Scheduled Operation or a Operations List. Should be overriden for agents
        /// that have significant configuration.
        /// </summary>
        public virtual RichDescription GetDescription(IServer s)
        {
            return GetDescription();
        }

        /// <summary>
        /// Gets an agent to the specified configuration.
        /// </summary>
        /// <param name="isolated">If true, then the agent process will be isolated to its own process. Support may vary.</param>
        /// <param name="userName">If this value is non-null, then agent will be impersonated as the specified user. Support may vary.</param>
        /// <param name="password">Password associated with the user account for impersonation.</param>
        public virtual OtterAgent GetNestedAgent(bool isolated, string userName, SecureString password)
        {
            throw new NotSupportedException("Impersonation is not supported on this agent.");
        }
    }
}

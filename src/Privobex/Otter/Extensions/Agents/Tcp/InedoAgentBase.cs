/*
 * Base for the TCP agent types. It hands out nested agents for isolation and impersonation, and
 * reuses a non-isolated nested agent for a user it has already served.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Security;
using Privobex.Otter.Extensibility.Agents;

namespace Privobex.Otter.Extensions.Agents.Tcp
{
    public abstract class InedoAgentBase : ConnectingAgent
    {
        /// <summary>
        /// Every nested agent created by GetNestedAgent, isolated or not; nothing is ever removed
        /// from it.
        /// </summary>
        private ImmutableArray<InedoAgentBase> nestedAgents = ImmutableArray<InedoAgentBase>.Empty;

        protected InedoAgentBase()
        {
        }
        protected InedoAgentBase(bool simulated) : base(simulated)
        {
        }

        public bool Isolated { get; set; }

        public string UserName { get; set; }

        public SecureString Password { get; set; }

        public override bool SupportsIsolation => true;

        public override bool SupportsImpersonation => true;

        public override OtterAgent GetNestedAgent(bool isolated, string userName, SecureString password)
        {
            if (!isolated)
            {
                // Matches on user name ignoring case, with null treated as empty. The password is
                // not compared, so a later request for the same user gets the first agent with its
                // first password.
                var existingAgent = this.nestedAgents.FirstOrDefault(a => !a.Isolated && string.Equals(a.UserName ?? string.Empty, userName ?? string.Empty, StringComparison.OrdinalIgnoreCase));
                if (existingAgent != null)
                    return existingAgent;
            }

            // Isolated requests always reach this point, so each one gets a new agent that is
            // still added to the list.
            var newAgent = this.CreateNestedInstance(isolated, userName, password);
            this.nestedAgents = this.nestedAgents.Add(newAgent);
            return newAgent;
        }

        protected abstract InedoAgentBase CreateNestedInstance(bool isolated, string userName, SecureString password);
    }
}

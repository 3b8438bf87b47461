using System;
using System.Security;
using System.Threading.Tasks;

namespace Privobex.Agents
{
    /// <summary>
    /// The connection members that Otter's TCP agent connection calls.
    /// </summary>
    partial class PrivobexAgentClient
    {
        /// <summary>
        /// The major version the agent service reported in its handshake; null before connecting.
        /// </summary>
        public int? ProtocolVersion => this.IsConnected ? this.MetaServerVersion?.Major : null;

        /// <summary>
        /// Connects to the agent service. The service runs every command in its own process under
        /// its own account, so an isolated or impersonated session is refused.
        /// </summary>
        public Task ConnectAsync(bool isolated, string userName, SecureString password)
        {
            if (isolated || !string.IsNullOrEmpty(userName))
                throw new NotSupportedException("The agent service does not run isolated or impersonated sessions.");

            return this.ConnectAsync();
        }
    }
}

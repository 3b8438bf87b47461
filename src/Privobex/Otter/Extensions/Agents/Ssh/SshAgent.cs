/*
 * Agent reached over SSH that stores host, port, temp path and a credential reference, and gets
 * its connection from AgentConnectionFactory.
 */
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents;
using Privobex.Extensibility.Credentials;
using Inedo.Documentation;
using Privobex.Otter.Extensibility.Agents;
using Privobex.Otter.Extensions.Agents.Ssh;
using Inedo.Serialization;

namespace Privobex.Otter.Extensions.Agents.Ssh
{
    public sealed class SshAgent : ConnectingAgent
    {
        [Persistent]
        public string HostName { get; set; }
        [Persistent]
        public int Port { get; set; }
        [Persistent]
        public string TempPath { get; set; }
        [Persistent]
        public string CredentialName { get; set; }
        /// <summary>
        /// When empty, GetCredentials looks up CredentialName alone; otherwise it looks up the two
        /// joined by "::", so type "X" and name "y" give "X::y".
        /// </summary>
        [Persistent]
        public string CredentialTypeName { get; set; }

        /// <summary>
        /// For example, HostName "web1" and Port 22 give "Linux/SSH (web1:22)".
        /// </summary>
        public override RichDescription GetDescription() => new RichDescription("Linux/SSH (" + this.HostName + ":" + this.Port + ")");

        /// <summary>
        /// The stored credentials named by CredentialTypeName::CredentialName, or null.
        /// </summary>
        public SecureCredentials GetCredentials() => SecureCredentials.TryCreate(string.IsNullOrEmpty(this.CredentialTypeName) ? this.CredentialName : this.CredentialTypeName + "::" + this.CredentialName, new CredentialResolutionContext(null, null));

        protected override ValueTask<AgentConnection> CreateConnectionAsync(CancellationToken cancellationToken)
        {
            // Dispatches on SshAgent, whose registered factory builds an SshAgentConnection from
            // this agent.
            return AgentConnectionFactory.CreateConnectionAsync(this, cancellationToken);
        }
    }
}

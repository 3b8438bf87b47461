/*
 * Agent dialed at a persisted host and port. GetEndpoint bundles host, port and encryption key for
 * the TcpAgent factory in AgentConnectionFactory. That factory builds the agent client from the
 * endpoint and passes along the Simulated, Isolated, UserName and Password values. Nested agents
 * share the connection settings but carry their own isolation flag and login.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents;
using Inedo.Documentation;
using Privobex.Otter.Data.Tables;
using Privobex.Otter.Extensibility.Agents;
using Inedo.Serialization;

namespace Privobex.Otter.Extensions.Agents.Tcp
{
    public sealed class TcpAgent : InedoAgentBase
    {
        public TcpAgent()
        {
        }
        public TcpAgent(bool simulated) : base(simulated)
        {
        }

        [Persistent]
        [Description("The DNS name or IP address of the remote server.")]
        public string HostName { get; set; }
        [Persistent]
        [Description("The port of the remote server.")]
        public int Port { get; set; }
        [Persistent]
        [Description("When set, the agent will only connect when the server is configured to use SSL.")]
        public bool SslRequired { get; set; }
        [Persistent]
        [Description("Specifies the AES encryption key that will be used if SSL is not enabled.")]
        public byte[] EncryptionKey { get; set; }
        [Persistent]
        public string InstanceId { get; set; }

        public override RichDescription GetDescription() => this.GetDescription(null);
        /// <summary>
        /// A null server or an unparsable Agent_Version gives "??"; otherwise only the major number
        /// shows. For example, version "5.2.1" at host "app1" port 46336 ends in "(v5,
        /// app1:46336)".
        /// </summary>
        public override RichDescription GetDescription(IServer s)
        {
            System.Version.TryParse(s?.Agent_Version, out var v);
            var versionText = v?.ToString(1) ?? "??";

            return new RichDescription( 
                string.Format("Inedo Agent (v{0}, {1}:{2})", versionText, this.HostName, this.Port)
            );
        }

        public AgentEndpoint GetEndpoint()
        {
            // SslRequired and InstanceId are not part of the endpoint.
            return new AgentEndpoint(this.HostName, this.Port, this.EncryptionKey);
        }

        protected override ValueTask<AgentConnection> CreateConnectionAsync(CancellationToken cancellationToken)
        {
            return AgentConnectionFactory.CreateConnectionAsync(this, cancellationToken);
        }

        protected override InedoAgentBase CreateNestedInstance(bool isolated, string userName, SecureString password)
        {
            // The nested agent keeps Simulated through the constructor but does not get
            // InstanceId.
            return new TcpAgent(this.Simulated)
            {
                HostName = this.HostName,
                Port = this.Port,
                SslRequired = this.SslRequired,
                EncryptionKey = this.EncryptionKey,
                Isolated = isolated,
                UserName = userName,
                Password = password
            };
        }
    }
}

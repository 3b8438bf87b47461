/*
 * Agent identified by an instance ID and an encrypted unique ID rather than a host and port. Its
 * connection is requested from AgentConnectionFactory, whose static constructor has no
 * PullTcpAgent entry. CreateConnectionAsync therefore throws NotImplementedException unless
 * Register<PullTcpAgent> has been called.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents;
using Inedo.Documentation;
using Privobex.Otter.Data.Tables;
using Privobex.Otter.Extensibility.Agents;
using Privobex.Otter.Extensions.Agents.Tcp;
using Inedo.Serialization;

namespace Privobex.Otter.Extensions.Agents.Tcp
{
    public sealed class PullTcpAgent : InedoAgentBase
    {
        public PullTcpAgent()
        {
        }
        public PullTcpAgent(bool simulated) : base(simulated)
        {
        }

        [Persistent]
        public string InstanceId { get; set; }
        [Persistent(Encrypted = true)]
        public byte[] UniqueId { get; set; }
        [Persistent]
        public IEnumerable<string> AllowedIPAddresses { get; set; }

        public override RichDescription GetDescription() => this.GetDescription(null);
        public override RichDescription GetDescription(IServer s)
        {
            // TryParse leaves v null for a null server or an unparsable version, giving "??".
            // ToString(1) keeps only the major part, so "5.2.1" shows as "v5".
            System.Version.TryParse(s?.Agent_Version, out var v);
            var versionText = v?.ToString(1) ?? "??";
            return new RichDescription("Inedo Agent (v" + versionText + ", listener)");
        }

        protected override ValueTask<AgentConnection> CreateConnectionAsync(CancellationToken cancellationToken)
        {
            return AgentConnectionFactory.CreateConnectionAsync(this, cancellationToken);
        }

        /// <summary>
        /// Nested agents copy InstanceId and UniqueId and keep the Simulated flag;
        /// AllowedIPAddresses is not copied.
        /// </summary>
        protected override InedoAgentBase CreateNestedInstance(bool isolated, string userName, SecureString password)
        {
            return new PullTcpAgent(this.Simulated)
            {
                InstanceId = InstanceId,
                UniqueId = UniqueId,

                Isolated = isolated,
                UserName = userName,
                Password = password
            };
        }
    }
}

/*
 * Agent for the local server, which builds its connection directly instead of going through
 * AgentConnectionFactory.
 */
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents;
using Inedo.Documentation;
using Privobex.Otter.Extensibility.Agents;
using Inedo.Serialization;

namespace Privobex.Otter.Extensions.Agents.Local
{
    public sealed class LocalAgent : ConnectingAgent
    {
        public LocalAgent()
        {
        }
        public LocalAgent(bool simulated) : base(simulated)
        {
        }

        [Persistent]
        public bool DemoMode { get; set; }

        /// <summary>
        /// DemoMode only changes the label: "Demo Server" when set, otherwise "Local Server".
        /// </summary>
        public override RichDescription GetDescription() => new RichDescription(this.DemoMode ? "Demo Server" : "Local Server");

        protected override ValueTask<AgentConnection> CreateConnectionAsync(CancellationToken cancellationToken)
        {
            // Returns a new LocalAgentConnection carrying this agent's Simulated flag;
            // ConnectingAgent caches it after the first call.
            return new ValueTask<AgentConnection>(new LocalAgentConnection(this.Simulated));
        }
    }
}

using System.Threading.Tasks;

namespace Privobex.Agents.Hosting
{
    /// <summary>
    /// An agent of another <see cref="Agents.AgentType"/> hosted by the agent service; it gets the
    /// messages sent to its type and answers through <see cref="HostedProcessManager.ResponseReceived"/>.
    /// </summary>
    public abstract class HostedProcess
    {
        protected HostedProcess(AgentType agentType)
        {
            this.AgentType = agentType;
        }

        public AgentType AgentType { get; }

        public abstract Task SendMessageAsync(int sessionId, AgentMessage message);
    }
}

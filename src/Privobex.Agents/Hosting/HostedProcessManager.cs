using System;

namespace Privobex.Agents.Hosting
{
    /// <summary>
    /// The agents hosted by the agent service for agent types other than
    /// <see cref="AgentType.Privobex"/>. This build hosts none, so a message for another type is
    /// answered with an error.
    /// </summary>
    public sealed class HostedProcessManager
    {
        private HostedProcessManager()
        {
        }

        public static HostedProcessManager Instance { get; } = new HostedProcessManager();

        public event EventHandler<CommandResponseEventArgs> ResponseReceived;

        public HostedProcess GetVirtualHost(AgentType agentType)
        {
            throw new AgentConnectionException(AgentConnectionError.UnknownMessageTypeError, "This agent does not host agent type " + agentType + ".");
        }

        public void SessionDisconnected(int sessionId)
        {
        }
    }
}

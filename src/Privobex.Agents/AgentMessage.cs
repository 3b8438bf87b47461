using System.IO;

namespace Privobex.Agents
{
    /// <summary>
    /// One received frame: the agent type, the message type code and the body.
    /// </summary>
    public sealed class AgentMessage
    {
        public AgentMessage(AgentType agentType, int messageTypeCode, Stream messageData)
        {
            this.AgentType = agentType;
            this.MessageTypeCode = messageTypeCode;
            this.MessageData = messageData;
        }

        public AgentType AgentType { get; }
        public int MessageTypeCode { get; }
        public Stream MessageData { get; }
    }
}

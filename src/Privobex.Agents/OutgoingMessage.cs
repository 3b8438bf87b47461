using System.IO;

namespace Privobex.Agents
{
    /// <summary>
    /// A frame waiting in an <see cref="OutgoingMessageQueue"/>.
    /// </summary>
    public sealed class OutgoingMessage
    {
        public OutgoingMessage(AgentType agentType, int messageTypeCode, Stream messageData)
        {
            this.AgentType = agentType;
            this.MessageTypeCode = messageTypeCode;
            this.MessageData = messageData;
        }
        /// <summary>
        /// A message from the agent service itself (<see cref="AgentType.Privobex"/>).
        /// </summary>
        public OutgoingMessage(int messageTypeCode, Stream messageData)
            : this(AgentType.Privobex, messageTypeCode, messageData)
        {
        }

        public AgentType AgentType { get; }
        public int MessageTypeCode { get; }
        public Stream MessageData { get; }
    }
}

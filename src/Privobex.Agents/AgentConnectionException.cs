using System;
using System.Runtime.Serialization;

namespace Privobex.Agents
{
    /// <summary>
    /// Why an agent connection failed.
    /// </summary>
    public enum AgentConnectionError
    {
        ConnectionDropped,
        ConnectionRefused,
        Forbidden,
        MessageSerializationError,
        Timeout,
        UnknownMessageTypeError
    }

    [Serializable]
    public sealed class AgentConnectionException : Exception
    {
        public AgentConnectionException(AgentConnectionError reason)
            : this(reason, "Agent connection error: " + reason, null)
        {
        }
        public AgentConnectionException(AgentConnectionError reason, string message)
            : this(reason, message, null)
        {
        }
        public AgentConnectionException(AgentConnectionError reason, Exception innerException)
            : this(reason, innerException?.Message, innerException)
        {
        }
        public AgentConnectionException(AgentConnectionError reason, string message, Exception innerException)
            : base(message, innerException)
        {
            this.Reason = reason;
        }
        private AgentConnectionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.Reason = (AgentConnectionError)info.GetInt32(nameof(Reason));
        }

        public AgentConnectionError Reason { get; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(Reason), (int)this.Reason);
        }
    }
}

using System;

namespace Privobex.Agents
{
    /// <summary>
    /// Gives an <see cref="AgentCommand"/> the message type code it travels under; the agent's
    /// <see cref="Commands.AgentCommandDispatcher"/> finds the command class by this code.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class AgentCommandAttribute : Attribute
    {
        public AgentCommandAttribute(int messageTypeCode)
        {
            this.MessageTypeCode = messageTypeCode;
        }

        public int MessageTypeCode { get; }
    }
}

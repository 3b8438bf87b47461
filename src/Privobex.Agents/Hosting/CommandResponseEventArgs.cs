using System;
using System.IO;

namespace Privobex.Agents.Hosting
{
    /// <summary>
    /// A message from a hosted process to a client session.
    /// </summary>
    public sealed class CommandResponseEventArgs : EventArgs
    {
        public CommandResponseEventArgs(int sessionId, HostedProcess process, int messageId, Stream data)
        {
            this.SessionId = sessionId;
            this.Process = process;
            this.MessageId = messageId;
            this.Data = data;
        }

        public int SessionId { get; }
        public HostedProcess Process { get; }
        /// <summary>
        /// The message type code the data is sent under.
        /// </summary>
        public int MessageId { get; }
        public Stream Data { get; }
    }
}

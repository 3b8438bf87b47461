using System;
using System.IO;
using System.Threading.Tasks;

namespace Privobex.Agents
{
    /// <summary>
    /// A message sent from the client to the agent. The client calls <see cref="Serialize"/>; the
    /// agent creates the command with its parameterless constructor, calls <see cref="Deserialize"/>,
    /// <see cref="ExecuteAsync"/> and, for a request, <see cref="SerializeResponse"/>.
    /// </summary>
    public abstract class AgentCommand
    {
        /// <summary>
        /// The request id; null for a posted command, which gets no response.
        /// </summary>
        public Guid? Id { get; set; }
        /// <summary>
        /// Called on the client for each data message (code 1) the agent sends for this request.
        /// </summary>
        public Action<Stream> ProcessData { get; set; }

        public abstract void Serialize(Stream stream);
        public abstract void Deserialize(Stream stream);
        /// <summary>
        /// Runs the command on the agent; the result is handed to <see cref="SerializeResponse"/>.
        /// </summary>
        public abstract Task<object> ExecuteAsync();
        public virtual void SerializeResponse(Stream stream, object response)
        {
        }

        /// <summary>
        /// Writes the request header ([Request][16-byte id], or [Post] when there is no id) and the
        /// command's own data.
        /// </summary>
        internal void SerializeInternal(Stream stream)
        {
            if (this.Id != null)
            {
                stream.WriteByte((byte)MessageType.Request);
                stream.Write(this.Id.Value.ToByteArray(), 0, 16);
            }
            else
            {
                stream.WriteByte((byte)MessageType.Post);
            }

            this.Serialize(stream);
        }
    }

    /// <summary>
    /// A command that returns a <typeparamref name="TResponse"/> to the client.
    /// </summary>
    public abstract class AgentCommand<TResponse> : AgentCommand, IAgentCommandWithResponse
    {
        public abstract TResponse DeserializeResponse(Stream stream);

        object IAgentCommandWithResponse.DeserializeResponse(Stream stream) => this.DeserializeResponse(stream);
    }
}

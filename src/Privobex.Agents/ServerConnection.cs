using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Privobex.Agents
{
    /// <summary>
    /// The client's end of a connection to an agent: the handshake, then frames in both directions.
    /// </summary>
    public sealed class ServerConnection : IDisposable
    {
        private readonly Stream stream;
        private byte[] aesKey;

        public ServerConnection(Stream stream)
        {
            this.stream = stream ?? throw new ArgumentNullException(nameof(stream));
        }

        public bool IsConnected { get; private set; }
        public Version ServerVersion { get; private set; }
        /// <summary>
        /// The session id the agent gave; offered again by the next handshake on this connection.
        /// </summary>
        public int SessionId { get; private set; }

        /// <summary>
        /// Offers <see cref="SessionId"/> to the agent and reads back the session id and the agent's
        /// version. An agent that cannot read the offer (another key) refuses it: Forbidden.
        /// </summary>
        public async Task SendHandshakeAsync(AgentEndpoint endpoint)
        {
            this.aesKey = endpoint.AesKey;

            await AgentFrame.WriteAsync(this.stream, this.aesKey, 0, 0, AgentFrame.CreateHandshake(this.SessionId)).ConfigureAwait(false);

            var response = await AgentFrame.ReadAsync(this.stream, null).ConfigureAwait(false);
            if (response == null)
                throw new AgentConnectionException(AgentConnectionError.ConnectionDropped, "The agent closed the connection during the handshake.");

            var reader = new BinaryReader(response.MessageData, Encoding.UTF8);
            if (reader.ReadByte() != AgentFrame.HandshakeAccepted)
                throw new AgentConnectionException(AgentConnectionError.Forbidden, "The agent refused the connection; check the encryption key.");

            this.SessionId = reader.ReadInt32();
            this.ServerVersion = Version.Parse(reader.ReadString());
            this.IsConnected = true;
        }

        /// <summary>
        /// Reads the next frame; null when the agent closed the connection.
        /// </summary>
        public Task<AgentMessage> ReadMessageAsync() => AgentFrame.ReadAsync(this.stream, this.aesKey);

        public Task SendMessageAsync(AgentType agentType, int messageTypeCode, Stream messageData)
        {
            return AgentFrame.WriteAsync(this.stream, this.aesKey, (byte)agentType, messageTypeCode, messageData);
        }

        public void Dispose()
        {
            this.IsConnected = false;
            this.stream.Dispose();
        }
    }
}

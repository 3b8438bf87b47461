using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents.Service;

namespace Privobex.Agents
{
    /// <summary>
    /// The agent's end of a client connection. Read failures and a refused handshake end the
    /// connection (<see cref="Disconnected"/>) instead of throwing, so one bad client does not stop
    /// the server.
    /// </summary>
    public sealed class ClientConnection : IDisposable
    {
        private readonly Stream stream;
        private readonly byte[] aesKey;
        private bool refused;
        private int disconnected;

        public ClientConnection(Stream stream)
        {
            this.stream = stream ?? throw new ArgumentNullException(nameof(stream));
            this.aesKey = AgentService.Instance.EncryptionKey;
        }

        public event EventHandler Disconnected;

        public bool IsConnected { get; private set; }

        /// <summary>
        /// Reads the client's handshake and returns the session id it offers.
        /// </summary>
        public async Task<int> ReceiveHandshake()
        {
            try
            {
                var message = await AgentFrame.ReadAsync(this.stream, this.aesKey).ConfigureAwait(false);
                var sessionId = message != null ? AgentFrame.ReadHandshake(message.MessageData) : null;
                if (sessionId != null)
                    return sessionId.Value;
            }
            catch
            {
            }

            this.refused = true;
            return 0;
        }
        /// <summary>
        /// Answers the handshake with the session id and this agent's version, or refuses it.
        /// </summary>
        public async Task SendHandshakeResponse(int sessionId)
        {
            try
            {
                var version = typeof(ClientConnection).Assembly.GetName().Version;
                await AgentFrame.WriteAsync(this.stream, null, 0, 0, AgentFrame.CreateHandshakeResponse(!this.refused, sessionId, version)).ConfigureAwait(false);
            }
            catch
            {
                this.refused = true;
            }

            if (this.refused)
                this.OnDisconnected();
            else
                this.IsConnected = true;
        }

        /// <summary>
        /// Reads the next frame; null (after <see cref="Disconnected"/>) when the connection ended.
        /// </summary>
        public async Task<AgentMessage> ReadMessageAsync()
        {
            try
            {
                var message = await AgentFrame.ReadAsync(this.stream, this.aesKey).ConfigureAwait(false);
                if (message != null)
                    return message;
            }
            catch
            {
            }

            this.OnDisconnected();
            return null;
        }

        public Task SendMessageAsync(int messageTypeCode, Stream messageData)
        {
            return AgentFrame.WriteAsync(this.stream, this.aesKey, (byte)AgentType.Privobex, messageTypeCode, messageData);
        }

        public void Dispose()
        {
            this.IsConnected = false;
            this.stream.Dispose();
        }

        private void OnDisconnected()
        {
            if (Interlocked.Exchange(ref this.disconnected, 1) != 0)
                return;

            this.IsConnected = false;
            this.Disconnected?.Invoke(this, EventArgs.Empty);
        }
    }
}

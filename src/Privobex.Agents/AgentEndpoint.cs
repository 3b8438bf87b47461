using System;

namespace Privobex.Agents
{
    /// <summary>
    /// The address of an agent and the AES key its messages are encrypted with (null or empty: none).
    /// </summary>
    [Undisclosed]
    public sealed class AgentEndpoint
    {
        public AgentEndpoint(string hostName, int port, byte[] aesKey)
        {
            if (string.IsNullOrEmpty(hostName))
                throw new ArgumentNullException(nameof(hostName));

            this.HostName = hostName;
            this.Port = port;
            this.AesKey = aesKey != null && aesKey.Length > 0 ? aesKey : null;
        }

        public string HostName { get; }
        public int Port { get; }
        public byte[] AesKey { get; }

        public override string ToString() => this.HostName + ":" + this.Port;
    }
}

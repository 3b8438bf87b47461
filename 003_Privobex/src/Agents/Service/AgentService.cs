using System.Configuration;
using System.Net;
using Privobex.WindowsServices;

namespace Privobex.Agents.Service
{
    /// <summary>
    /// The agent service: hosts <see cref="PrivobexAgentServer"/> on the address and port from the
    /// program's settings (appSettings Address, Port; EncryptionKey, hex, for AES, empty for none).
    /// </summary>
    public sealed class AgentService : PrivobexService
    {
        public const int DefaultPort = 46336;

        private PrivobexAgentServer server;

        private AgentService()
        {
        }

        public static AgentService Instance { get; } = new AgentService();

        public override string Name => "PrivobexAgent";

        /// <summary>
        /// The AES key client messages are encrypted with; null for none.
        /// </summary>
        internal byte[] EncryptionKey { get; private set; }

        protected override void OnStart()
        {
            var settings = ConfigurationManager.AppSettings;
            var address = IPAddress.Parse(AH.CoalesceStr(settings["Address"], IPAddress.Any.ToString()));
            int port = AH.ParseInt(settings["Port"]) ?? DefaultPort;
            var key = settings["EncryptionKey"];
            this.EncryptionKey = string.IsNullOrWhiteSpace(key) ? null : AH.ParseHex(key.Trim());

            var server = new PrivobexAgentServer(address, port);
            var task = server.WaitForConnectionsAsync();
            if (task.IsFaulted)
            {
                server.Dispose();
                task.GetAwaiter().GetResult();
            }

            this.server = server;
        }

        protected override void OnStop()
        {
            this.server?.Dispose();
            this.server = null;
        }
    }
}

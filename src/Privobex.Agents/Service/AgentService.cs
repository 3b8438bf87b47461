using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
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

        /// <summary>
        /// Restarts the agent on its files as they are now (after an update): the listener and the
        /// clients close, then the process runs its own command line again in place (execv), so that
        /// `run` keeps its terminal and `run -s` its process id.
        /// </summary>
        internal void Restart()
        {
            this.OnStop();
            var args = File.ReadAllText("/proc/self/cmdline").TrimEnd('\0').Split('\0');

            // mono-service refuses to start while its lock file is there; it writes it anew.
            int host = Array.FindIndex(args, a => Path.GetFileName(a) == "mono-service.exe");
            if (host >= 0)
            {
                var options = args.Skip(host + 1).TakeWhile(a => a.StartsWith("-")).ToArray();
                var lockFile = options.FirstOrDefault(a => a.StartsWith("-l:"))?.Substring(3);
                File.Delete(lockFile ?? $"/tmp/{Path.GetFileName(args[host + 1 + options.Length])}.lock");
            }

            execv("/proc/self/exe", args.Concat(new string[] { null }).ToArray());
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int execv(string path, string[] argv);
    }
}

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Privobex.Agents.Ssh.Libssh2
{
    /// <summary>
    /// The session members in the shape Otter's SSH agent calls them (it names this class
    /// SshSession): no environment variables, connect without a token, and the library choice.
    /// </summary>
    partial class Libssh2Session
    {
        private static SshLibrary library = SshLibrary.libssh2WithFallback;

        /// <summary>
        /// The SSH library sessions use. Only libssh2 is present; SSH.NET cannot be chosen.
        /// </summary>
        public static SshLibrary Library
        {
            get => library;
            set
            {
                if (value == SshLibrary.SSH_Net)
                    throw new NotSupportedException("The SSH.NET library is not available; only libssh2 is.");
                library = value;
            }
        }

        public static Task<Libssh2Session> ConnectAsync(SshHostAddress host, SshCredentials credentials) => ConnectAsync(host, credentials, CancellationToken.None);

        public Task<SshCommandResult> ExecuteCommandAsync(string command, CancellationToken cancellationToken) => this.ExecuteCommandAsync(command, null, cancellationToken);

        public Task<int> ExecuteCommandAsync(string command, Action<string> outputDataReceived, Action<string> errorDataReceived, CancellationToken cancellationToken)
            => this.ExecuteCommandAsync(command, null, outputDataReceived, errorDataReceived, cancellationToken);
    }
}

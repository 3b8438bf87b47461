/*
 * Opens an SSH session to an agent host and offers it as file-operation and remote-process
 * services. The constructor copies the host, port and temp path from the agent. It also copies
 * either a user name and password, or a user name, private key and passphrase. It then wraps
 * Connect and ConnectAsync in a LazyDisposableAsync. Every service reads the session through its
 * Value, so all executers handed out share that one session, which is disposed once with the
 * connection. Restart requests are not supported and throw.
 */
using System;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using Privobex.Agents;
using Privobex.Extensibility.Credentials;
using Inedo.ExecutionEngine.Executer;
using Privobex.Agents.Ssh;
using SshSession = Privobex.Agents.Ssh.Libssh2.Libssh2Session;

namespace Privobex.Otter.Extensions.Agents.Ssh
{
    internal sealed class SshAgentConnection : AgentConnection, IRemoteProcessExecuter
    {
        private string hostName;
        private int port;
        private string userName;
        private SecureString password;
        private LazyDisposableAsync<SshSession> session;
        private string tempPath;
        /// <summary>
        /// Set only by private-key credentials and wiped after the first private-key connection
        /// attempt; Connect and ConnectAsync check it to choose the authentication path.
        /// </summary>
        private byte[] privateKey;
        private bool disposed;

        public SshAgentConnection(SshAgent agent)
            : base(agent.Simulated)
        {
            // Credentials of any other type leave userName, password and privateKey null, so
            // connecting later takes the password path with null values.
            var credentials = agent.GetCredentials();
            if (credentials is UsernamePasswordCredentials passCreds)
            {
                this.userName = passCreds.UserName;
                this.password = passCreds.Password;
            }
            else if (credentials is PrivateKeyCredentials keyCreds)
            {
                this.userName = keyCreds.UserName;
                this.privateKey = keyCreds.PrivateKey;
                this.password = keyCreds.Passphrase;
            }

            this.hostName = agent.HostName;
            this.port = agent.Port;
            this.tempPath = agent.TempPath;

            // The constructor opens no connection itself; the session comes from one of these two
            // factories when session.Value is read.
            this.session = new LazyDisposableAsync<SshSession>(this.Connect, this.ConnectAsync);

            SetLibrary();
        }

        /// <summary>
        /// For example, host "build01" on port 22 gives "build01:22".
        /// </summary>
        public override string Endpoint => this.hostName + ":" + this.port;

        protected override ValueTask<object> TryGetServiceInternalAsync(Type serviceType)
        {
            object getService(Type t)
            {
                // This is read before the type checks, so a request for any type, even an
                // unsupported one that returns null, goes through session.Value.
                var session = this.session.Value;
                if (t == typeof(IFileOperationsExecuter) || t == typeof(ILinuxFileOperationsExecuter))
                    return new SshFileOperationsExecuter(session, this.tempPath);
                if (t == typeof(IRemoteProcessExecuter))
                    return this;

                return null;
            }

            // All the work is synchronous, so the result is wrapped in an already completed
            // ValueTask.
            return new ValueTask<object>(getService(serviceType));
        }

        protected override void Dispose(bool disposing)
        {
            // The flag keeps a repeated Dispose from touching the session again, while
            // base.Dispose is still called every time.
            if (!this.disposed)
            {
                if (disposing)
                    this.session?.Dispose();

                this.disposed = true;
            }

            base.Dispose(disposing);
        }

        private async Task<SshSession> ConnectPasswordAuthAsync()
        {
            SshSession session;
            try
            {
                session = await SshSession
                    .ConnectAsync(new SshHostAddress(this.hostName, this.port), new SshPasswordCredentials(this.userName, this.password))
                    .ConfigureAwait(false);
            }
            catch
            {
                // One retry after a 50 ms pause; if the second attempt also throws, that exception
                // propagates and the first one is lost.
                await Task.Delay(50).ConfigureAwait(false);
                session = await SshSession.ConnectAsync(new SshHostAddress(this.hostName, this.port), new SshPasswordCredentials(this.userName, this.password)).ConfigureAwait(false);
            }

            return session;
        }
        private async Task<SshSession> ConnectPrivateKeyAuthAsync()
        {
            try
            {
                // A null passphrase makes the lifted comparison false, as does an empty one, so
                // both cases use key-only credentials.
                var sshKeyCredentials = this.password?.Length > 0 
                    ? new SshPrivateKeyCredentials(this.userName, this.privateKey, this.password) 
                    : new SshPrivateKeyCredentials(this.userName, this.privateKey);

                try
                {
                    return await SshSession
                        .ConnectAsync(new SshHostAddress(this.hostName, this.port), sshKeyCredentials)
                        .ConfigureAwait(false);
                }
                catch
                {
                    //try again with one quick retry
                    await Task.Delay(50).ConfigureAwait(false);
                    // The finally block runs only after both attempts, so the retry still sees the
                    // key before it is wiped.
                    return await SshSession
                        .ConnectAsync(new SshHostAddress(this.hostName, this.port), sshKeyCredentials)
                        .ConfigureAwait(false);
                }
            }
            finally
            {
                //Clear the private key from memory once we dont need it.
                if(this.privateKey != null)
                {
                    // The key is wiped after the first attempt whether it succeeded or failed, so
                    // any later Connect or ConnectAsync call on this instance takes the password
                    // path.
                    Array.Clear(this.privateKey, 0, this.privateKey.Length);
                    this.privateKey = null;
                }
            }
        }

        private Task<SshSession> ConnectAsync()
        {
            if (privateKey != null)
                return ConnectPrivateKeyAuthAsync();

            return this.ConnectPasswordAuthAsync();
        }
        /// <summary>
        /// Blocks on the async methods for callers that need the session synchronously; it chooses
        /// the path the same way ConnectAsync does.
        /// </summary>
        private SshSession Connect()
        {
            if(privateKey != null)
                return this.ConnectPrivateKeyAuthAsync().GetAwaiter().GetResult();
            
            return this.ConnectPasswordAuthAsync().GetAwaiter().GetResult();
        }

        IRemoteProcess IRemoteProcessExecuter.CreateProcess(RemoteProcessStartInfo startInfo)
        {
            if (startInfo == null)
                throw new ArgumentNullException(nameof(startInfo));

            // Every process runs on the shared session from session.Value.
            return new SshProcess(startInfo, this.session.Value);
        }
        async Task<string> IRemoteProcessExecuter.GetEnvironmentVariableValueAsync(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            // printenv exits with a nonzero status when the variable is unset, so an unset
            // variable raises ExecutionFailureException here instead of returning null.
            var result = await this.session.Value.ExecuteCommandAsync($"printenv \"{name}\"").ConfigureAwait(false);

            if (result.ExitCode != 0)
                throw new ExecutionFailureException($"Could not get value of {name} environment variable. Error: {string.Join(Environment.NewLine, result.Error)}");

            // Only the first output line is used, so a multi-line value is cut to that line.
            return AH.NullIf(result.Output.FirstOrDefault(), string.Empty);
        }
        protected internal override Task InitiateRestartAsync(TimeSpan gracePeriod, System.Threading.CancellationToken cancellationToken)
        {
            throw new NotSupportedException("SSH agents cannot currently be restarted.");
        }
        protected internal override Task<bool> IsFinishedRestartingAsync(System.Threading.CancellationToken cancellationToken)
        {
            throw new NotSupportedException("SSH agents cannot currently be restarted.");
        }

        private static bool librarySet = false;
        /// <summary>
        /// The static flag means only the first connection built in the process reads
        /// UseAlternateSshLibrary; later connections do not pick up changes to that setting.
        /// </summary>
        private static void SetLibrary()
        {
            if (!librarySet)
            {
                SshSession.Library = OtterConfig.Execution.UseAlternateSshLibrary
                    ? SshLibrary.SSH_Net
                    : SshLibrary.libssh2WithFallback;

                librarySet = true;
            }
        }
    }
}

/*
 * Adapts an agent client to the agent-connection services: a file-operations executer, plus the
 * connection itself as process, job and method executer, with every call forwarded to the client.
 * The client is connected on demand when a service is requested, using the isolation flag and
 * credentials kept from the constructor. A restart works by invoking a shutdown method through the
 * client. A later successful reconnect is taken as the end of the restart.
 */
using System;
using System.Linq.Expressions;
using System.Net.Sockets;
using System.Reflection;
using System.Security;
using System.Threading.Tasks;
using Privobex.Agents;
using Inedo.ExecutionEngine.Executer;

namespace Privobex.Otter.Extensions.Agents.Tcp
{
    internal sealed class TcpAgentConnection : AgentConnection, IRemoteProcessExecuter, IRemoteJobExecuter, IRemoteMethodExecuter
    {
        private readonly PrivobexAgentClient client;
        private bool disposed;

        private readonly bool isolated;
        private readonly string userName;
        private readonly SecureString password;

        public TcpAgentConnection(PrivobexAgentClient client, bool simulated, bool isolated, string userName, SecureString password)
            : base(simulated)
        {
            this.client = client;

            this.isolated = isolated;
            this.userName = userName;
            this.password = password;
        }

        public override string Endpoint => this.client.Endpoint.HostName + ":" + this.client.Endpoint.Port;
        /// <summary>
        /// This is null when the client is null or reports no version.
        /// </summary>
        public int? ProtocolVersion => this.client?.ProtocolVersion;

        protected override async ValueTask<object> TryGetServiceInternalAsync(Type serviceType)
        {
            // Connecting before any service is handed out makes a connection failure surface from
            // the service request itself, and it also reconnects a dropped client.
            if (!this.client.IsConnected)
                await this.client.ConnectAsync(this.isolated, this.userName, this.password).ConfigureAwait(false);

            if (serviceType == typeof(IFileOperationsExecuter))
                return new RemoteFileOperationsExecuter(this.client);
            if (serviceType == typeof(IRemoteProcessExecuter))
                return this;
            if (serviceType == typeof(IRemoteJobExecuter))
                return this;
            if (serviceType == typeof(IRemoteMethodExecuter))
                return this;

            return null;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the client at most once, and only on an explicit dispose.
            if (disposing && !this.disposed)
            {
                this.client.Dispose();
                this.disposed = true;
            }
        }

        Task<string> IRemoteProcessExecuter.GetEnvironmentVariableValueAsync(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            // Environment.GetEnvironmentVariable is passed to the client as a delegate to invoke,
            // not called in this process.
            return ((IRemoteMethodExecuter)this.client).InvokeFuncAsync<string, string>(Environment.GetEnvironmentVariable, name);
        }
        IRemoteProcess IRemoteProcessExecuter.CreateProcess(RemoteProcessStartInfo startInfo) => this.client.CreateProcess(startInfo);

        /// <summary>
        /// The cancellation token is passed to the client.
        /// </summary>
        Task<object> IRemoteJobExecuter.ExecuteJobAsync(RemoteJob job, System.Threading.CancellationToken cancellationToken) => this.client.ExecuteJobAsync(job, cancellationToken);
        Task<object> IRemoteMethodExecuter.InvokeMethodAsync(MethodBase method, object instance, object[] parameters) => this.client.InvokeMethodAsync(method, instance, parameters);

        protected internal override async Task InitiateRestartAsync(TimeSpan gracePeriod, System.Threading.CancellationToken cancellationToken)
        {
            if (!this.client.IsConnected)
                await this.client.ConnectAsync().ConfigureAwait(false);

            // gracePeriod is truncated to whole seconds, so 90.7 seconds becomes 90; a non-empty
            // string returned by the call is treated as an error message.
            var errorString = await ((IRemoteMethodExecuter)this).InvokeFuncAsync<string, int, string>(WindowsServerRestarter.InitiateShutdown, "Otter plan requires a server restart.", (int)gracePeriod.TotalSeconds).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(errorString))
                throw new ExecutionFailureException("Server restart failed: " + errorString);
        }
        protected internal override async Task<bool> IsFinishedRestartingAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Agent restart reports success but isn't actually ready to execute future calls
            try
            {
                // A connect that succeeds is taken to mean the agent is back.
                await this.client.ConnectAsync().ConfigureAwait(false);
                return true;
            }
            catch (AgentConnectionException ex) when (ex.Reason == AgentConnectionError.Timeout || ex.Reason == AgentConnectionError.ConnectionRefused || ex.Reason == AgentConnectionError.Forbidden)
            {
                // these errors are considered restart-continuable, but all of them can also be actual fatal errors, and we can't distinguish between them
                return false;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}

/*
 * Connects to a Windows agent over PowerShell remoting and hands out its file, process and
 * remote-method services. The constructor builds connection settings from either a WSMan URL or a
 * server name. It wraps the client in a lazy holder, so no connection opens until a service is
 * requested. Restart support sends a shutdown request through the remote service. A later status
 * check then probes with a fresh connection and resets the lazy client.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents;
using Privobex.Agents.PowerShell;
using Inedo.ExecutionEngine.Executer;
using Privobex.Extensibility.Credentials;
using UsernamePasswordCredentials = Privobex.Extensions.Credentials.UsernamePasswordCredentials;
using Privobex.Otter.Extensions.Agents.Tcp;

namespace Privobex.Otter.Extensions.Agents.PowerShell
{
    internal sealed class PowerShellAgentConnection : AgentConnection
    {
        /// <summary>
        /// Both factories read connectionInfo when they run, not when they are created.
        /// </summary>
        private LazyDisposableAsync<PowerShellAgentClient> client;
        private PowerShellConnectionInfo connectionInfo;

        public PowerShellAgentConnection(PowerShellAgent agent)
            : base(agent.Simulated)
        {
            UsernamePasswordCredentials credentials = agent.GetCredentials();

            // A non-empty WSManUrl must be an absolute URI, or the Uri constructor throws. A null
            // or empty value makes the connection use ServerName instead.
            var url = string.IsNullOrEmpty(agent.WSManUrl) ? null : new Uri(agent.WSManUrl, UriKind.Absolute);
            if (url != null)
            {
                this.connectionInfo = PowerShellConnectionInfo.Create(
                    url,
                    credentials?.UserName,
                    credentials?.Password,
                    agent.TempPath,
                    TimeSpan.FromMinutes(agent.TimeoutMinutes)
                );
            }
            else
            {
                this.connectionInfo = PowerShellConnectionInfo.Create(
                    agent.ServerName,
                    credentials?.UserName,
                    credentials?.Password,
                    agent.TempPath,
                    TimeSpan.FromMinutes(agent.TimeoutMinutes)
                );
            }

            this.client = new LazyDisposableAsync<PowerShellAgentClient>(
                () => PowerShellAgentClient.Connect(this.connectionInfo),
                () => PowerShellAgentClient.ConnectAsync(this.connectionInfo)
            );
        }

        public override string Endpoint => this.connectionInfo.EndpointUrl;
        /// <summary>
        /// The first read connects synchronously through the lazy holder, so a service lookup can
        /// block on the network.
        /// </summary>
        internal PowerShellAgentClient Client => this.client.Value;

        protected override ValueTask<object> TryGetServiceInternalAsync(Type serviceType)
        {
            object result = getService(serviceType);

            return new ValueTask<object>(result);

            // File operations, process execution and remote method or job execution map to client
            // objects. Any other type gives null, meaning this connection does not offer it.
            object getService(Type t)
            {
                if (t == typeof(IFileOperationsExecuter))
                    return this.Client.GetFileOps();
                if (t == typeof(IRemoteProcessExecuter))
                    return this.Client;
                if (t == typeof(IRemoteMethodExecuter) || t == typeof(IRemoteJobExecuter))
                    return this.Client.GetRemoteService();

                return null;
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this.client.Dispose();

            base.Dispose(disposing);
        }
        protected internal override async Task InitiateRestartAsync(TimeSpan gracePeriod, CancellationToken cancellationToken)
        {
            // The grace period is sent as whole seconds, truncated: 90.7 seconds becomes 90.
            var status = await RemoteMethodExecuter.InvokeFuncAsync(
                this.client.Value.GetRemoteService(),
                WindowsServerRestarter.InitiateShutdown,
                "Otter plan requires a server restart.",
                (int)gracePeriod.TotalSeconds
            ).ConfigureAwait(false);

            // An empty or null status from the remote call means the shutdown was accepted; any
            // text is treated as the failure reason.
            if (!string.IsNullOrEmpty(status))
                throw new ExecutionFailureException("Server restart failed: " + status);
        }
        /// <summary>
        /// Tries one new connection and reports true as soon as it succeeds. Any exception from
        /// connecting counts as not yet restarted.
        /// </summary>
        protected internal override Task<bool> IsFinishedRestartingAsync(CancellationToken cancellationToken)
        {
            PowerShellAgentClient client = null;
            try
            {
                client = PowerShellAgentClient.Connect(this.connectionInfo);
                // Replacing the lazy holder makes the next Client read open a new connection
                // instead of returning the client created before the restart.
                this.client = new LazyDisposableAsync<PowerShellAgentClient>(
                    () => PowerShellAgentClient.Connect(this.connectionInfo),
                    () => PowerShellAgentClient.ConnectAsync(this.connectionInfo)
                );
                return Task.FromResult(true);
            }
            catch
            {
                return Task.FromResult(false);
            }
            finally
            {
                // The probe connection is only a reachability test, so it is disposed whether or
                // not it succeeded.
                client?.Dispose();
            }
        }
    }
}

/*
 * Keeps one lazily created AgentConnection per agent and sends the agent's service requests
 * through it. GetConnectionAsync creates the connection on first use under a one-permit semaphore
 * and caches it. RestartAsync works on its own short-lived connections. Once the agent reports
 * that the restart has finished, it disposes and clears the cached connection so the next request
 * reconnects. Dispose releases the cached connection.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Otter.Extensibility.Agents;

namespace Privobex.Otter.Extensions.Agents
{
    public abstract class ConnectingAgent : OtterAgent
    {
        /// <summary>
        /// With one permit, only one caller at a time can check and create the cached connection; a
        /// SemaphoreSlim fits because the creation is awaited while the permit is held.
        /// </summary>
        private readonly SemaphoreSlim initLock = new SemaphoreSlim(1, 1);
        private AgentConnection connection;
        private bool disposed;

        internal ConnectingAgent(bool simulated) : base(simulated)
        {
        }
        internal ConnectingAgent() : this(false)
        {
        }

        public AgentConnection GetConnection()
        {
            return GetConnectionAsync().AsTask().GetAwaiter().GetResult();
        }
        public async ValueTask<AgentConnection> GetConnectionAsync(CancellationToken cancellationToken = default)
        {
            // The wait comes before the try, so a cancelled wait throws without reaching the
            // finally and never releases a permit it did not take.
            await this.initLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                if (this.connection == null)
                {
                    // If creation throws, the field stays null and the next call tries again.
                    this.connection = await this.CreateConnectionAsync(cancellationToken).ConfigureAwait(false);
                }

                return this.connection;
            }
            finally
            {
                this.initLock.Release();
            }
        }

        protected abstract ValueTask<AgentConnection> CreateConnectionAsync(CancellationToken cancellationToken);

        protected override object GetAgentServiceInternal(Type service)
        {
            return GetAgentServiceInternalAsync(service).GetAwaiter().GetResult();
        }
        protected override async Task<object> GetAgentServiceInternalAsync(Type service)
        {
            // First gets or creates the cached connection, then asks it for the service;
            // TryGetServiceAsync wraps file operations for simulated agents.
            return await (await GetConnectionAsync().ConfigureAwait(false)).TryGetServiceAsync(service).ConfigureAwait(false);
        }
        protected override void Dispose(bool disposing)
        {
            // The disposed flag turns every Dispose call after the first into a no-op.
            if (disposing && !this.disposed)
            {
                this.connection?.Dispose();
                this.connection = null;
                this.disposed = true;
            }
        }

        /// <summary>
        /// Restarts the agent by issuing the shutdown command, waiting for the specified grace period, then reconnecting a new connection.
        /// </summary>
        /// <returns>Task that indicates when the restart is complete.</returns>
        internal async Task RestartAsync(TimeSpan gracePeriod, TimeSpan minimumDelay, CancellationToken cancellationToken)
        {
            AgentConnection connection = null;
            // The restart command goes over a fresh connection, not the cached one, and that
            // connection is disposed right after even if the command throws.
            connection = await this.CreateConnectionAsync(cancellationToken).ConfigureAwait(false);

            try
            {
                await connection.InitiateRestartAsync(gracePeriod, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                connection.Dispose();
            }
            connection = null;

            // wait the minimum delay for the server to definitely have shutdown and begun the grace period
            await Task.Delay(minimumDelay, cancellationToken).ConfigureAwait(false);

            // Polls with a new connection on each attempt until IsFinishedRestartingAsync returns
            // true; a failed connect or a cancellation ends the loop by propagating out.
            while (true)
            {
                connection = await this.CreateConnectionAsync(cancellationToken).ConfigureAwait(false);
                try
                {
                    bool success = await connection.IsFinishedRestartingAsync(cancellationToken).ConfigureAwait(false);
                    if (success)
                    {
                        // The cached connection still belongs to the agent as it was before the
                        // restart, so it is disposed and cleared under the lock. The next
                        // GetConnectionAsync then creates a new one.
                        await this.initLock.WaitAsync(cancellationToken).ConfigureAwait(false);
                        try
                        {
                            try
                            {
                                // Errors while disposing the stale connection are ignored so they
                                // cannot keep the restart from completing.
                                this.connection?.Dispose();
                            }
                            catch
                            {
                            }

                            this.connection = null;
                        }
                        finally
                        {
                            this.initLock.Release();
                        }

                        break;
                    }
                }
                finally
                {
                    connection.Dispose();
                }

                connection = null;
            }
        }
    }
}

using System;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents;

namespace Privobex.Otter.Extensions.Agents
{
    /// <summary>
    /// Represents a connection to an agent and provides subsystem access.
    /// </summary>
    public abstract class AgentConnection : IDisposable
    {
        /// <summary>
        /// The simulated flag is fixed for the life of the connection.
        /// </summary>
        protected AgentConnection(bool simulated)
        {
            this.Simulated = simulated;
        }

        /// <summary>
        /// Gets a string identifying the connected endpoint.
        /// </summary>
        public abstract string Endpoint { get; }
        /// <summary>
        /// Gets whether the agent is a simulated agent.
        /// </summary>
        public bool Simulated { get; }

        /// <summary>
        /// Obtains a service exposed by the agent.
        /// </summary>
        /// <param name="serviceType">The type of service to obtain.</param>
        public async ValueTask<object> TryGetServiceAsync(Type serviceType)
        {
            // On a simulated connection the file operations service is wrapped in
            // SimulatedFileOperationsExecuter. Every other service, and a null result, is returned
            // as is.
            var service = await this.TryGetServiceInternalAsync(serviceType).ConfigureAwait(false);
            if (service != null && this.Simulated && serviceType == typeof(IFileOperationsExecuter))
                return new SimulatedFileOperationsExecuter((IFileOperationsExecuter)service);
            else
                return service;
        }

        /// <summary>
        /// This uses the standard dispose pattern. Subclasses release their resources by overriding
        /// Dispose(bool), not this method.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Implementors should destroy the agent in this method when disposing is true.
        /// </summary>
        /// <param name="disposing">Indicates whether the agent should be disposed.</param>
        protected virtual void Dispose(bool disposing)
        {
        }
        /// <summary>
        /// Obtains a service exposed by the agent.
        /// </summary>
        /// <param name="serviceType">The type of service to obtain.</param>
        protected abstract ValueTask<object> TryGetServiceInternalAsync(Type serviceType);
        /// <summary>
        /// Initiates the process of restarting the agent.
        /// </summary>
        /// <param name="gracePeriod">The amount of time to wait before killing the agent.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to monitor.</param>
        /// <remarks>This method is responsible for restarting the agent, there is no "client" side logic.</remarks>
        protected internal abstract Task InitiateRestartAsync(TimeSpan gracePeriod, CancellationToken cancellationToken);
        /// <summary>
        /// Checks to see if the restart process has finished.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to monitor.</param>
        /// <returns>True if the restart process is done; otherwise false.</returns>
        /// <remarks>
        /// This method is supposed to return false as long as the connection cannot be established.
        /// </remarks>
        protected internal abstract Task<bool> IsFinishedRestartingAsync(CancellationToken cancellationToken);
    }
}

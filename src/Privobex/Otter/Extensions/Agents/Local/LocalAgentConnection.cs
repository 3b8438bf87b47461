/*
 * Connects an agent to the local machine, with no remote transport. It serves file, job,
 * method-invocation and process services in-process, and it rejects restart requests.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents;

namespace Privobex.Otter.Extensions.Agents.Local
{
    internal sealed class LocalAgentConnection : AgentConnection, IRemoteMethodExecuter, IRemoteProcessExecuter
    {
        public LocalAgentConnection(bool simulated)
            : base(simulated)
        {
        }

        public override string Endpoint => "local";

        /// <summary>
        /// Completes synchronously, because the service lookup needs no I/O.
        /// </summary>
        protected override ValueTask<object> TryGetServiceInternalAsync(Type serviceType) => new ValueTask<object>(this.GetService(serviceType));
        protected internal override Task InitiateRestartAsync(TimeSpan gracePeriod, CancellationToken cancellationToken) => throw new NotSupportedException("Local agents cannot be restarted.");
        protected internal override Task<bool> IsFinishedRestartingAsync(CancellationToken cancellationToken) => throw new NotSupportedException("Local agents cannot be restarted.");

        /// <summary>
        /// Maps a requested service type to an implementation. File and job executers are created
        /// new on each request, while the method and process executers are this connection; any
        /// other type gets null.
        /// </summary>
        private object GetService(Type t)
        {
            if (t == typeof(IFileOperationsExecuter))
                return new LocalOtterFileOperationsExecuter();
            if (t == typeof(IRemoteJobExecuter))
                return new LocalJobExecuter();

            if (t == typeof(IRemoteMethodExecuter))
                return this;
            if (t == typeof(IRemoteProcessExecuter))
                return this;

            return null;
        }

        Task<object> IRemoteMethodExecuter.InvokeMethodAsync(MethodBase method, object instance, object[] parameters)
        {
            try
            {
                // Calls the method by reflection on the current thread.
                return Task.FromResult(method.Invoke(instance, parameters));
            }
            catch (TargetInvocationException ex)
            {
                // Rethrows the invoked method's own exception instead of the reflection wrapper.
                throw ex.InnerException;
            }
        }
        IRemoteProcess IRemoteProcessExecuter.CreateProcess(RemoteProcessStartInfo startInfo) => new LocalProcess(startInfo);
        Task<string> IRemoteProcessExecuter.GetEnvironmentVariableValueAsync(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            // Returns null when the variable is not set.
            return Task.FromResult(Environment.GetEnvironmentVariable(name));
        }

    }
}

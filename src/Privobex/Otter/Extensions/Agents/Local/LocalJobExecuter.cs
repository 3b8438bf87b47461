using System;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents;

namespace Privobex.Otter.Extensions.Agents.Local
{
    /// <summary>
    /// Runs remote jobs in the current process, for the local agent.
    /// </summary>
    internal sealed class LocalJobExecuter : IRemoteJobExecuter
    {
        public Task<object> ExecuteJobAsync(RemoteJob job, CancellationToken cancellationToken)
        {
            if (job == null)
                throw new ArgumentNullException(nameof(job));

            return job.ExecuteAsync(cancellationToken);
        }
    }
}

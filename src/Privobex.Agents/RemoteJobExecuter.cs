using System;
using System.Threading;
using System.Threading.Tasks;

namespace Privobex.Agents
{
    /// <summary>
    /// Provides extended methods for executing remote jobs.
    /// </summary>
    public static class RemoteJobExecuter
    {
        /// <summary>
        /// Executes a job and waits for it to complete.
        /// </summary>
        /// <param name="jobExecuter">Job executer interface.</param>
        /// <param name="job">Job to execute.</param>
        public static Task<object> ExecuteJobAsync(this IRemoteJobExecuter jobExecuter, RemoteJob job)
        {
            if (jobExecuter == null)
                throw new ArgumentNullException(nameof(jobExecuter));

            return jobExecuter.ExecuteJobAsync(job, CancellationToken.None);
        }
        /// <summary>
        /// Executes a job and waits for it to complete with a cancellation token.
        /// </summary>
        /// <param name="jobExecuter">Job executer interface.</param>
        /// <param name="job">Job to execute.</param>
        public static object ExecuteJob(this IRemoteJobExecuter jobExecuter, RemoteJob job, CancellationToken cancellationToken)
        {
            if (jobExecuter == null)
                throw new ArgumentNullException(nameof(jobExecuter));

            // Blocks on Result, so failures arrive wrapped in AggregateException, and waiting on a
            // thread whose context the task needs to resume on can deadlock.
            return jobExecuter.ExecuteJobAsync(job, cancellationToken).Result;
        }
        /// <summary>
        /// Executes a job and waits for it to complete.
        /// </summary>
        /// <param name="jobExecuter">Job executer interface.</param>
        /// <param name="job">Job to execute.</param>
        public static object ExecuteJob(this IRemoteJobExecuter jobExecuter, RemoteJob job)
        {
            if (jobExecuter == null)
                throw new ArgumentNullException(nameof(jobExecuter));

            // Same as the overload above but without cancellation; failures also surface wrapped
            // in AggregateException.
            return jobExecuter.ExecuteJobAsync(job, CancellationToken.None).Result;
        }
    }
}

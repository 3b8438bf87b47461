namespace Privobex.Agents
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using Privobex.Agents.Commands;

    /// <summary>
    /// The work a client has done on the agent: files, methods, jobs and processes.
    /// </summary>
    partial class PrivobexAgentClient : IRemoteMethodExecuter, IRemoteJobExecuter
    {
        /// <summary>
        /// Opens a file on the agent; the stream reads and writes it through file commands.
        /// </summary>
        public async Task<Stream> OpenFileAsync(string fileName, FileMode fileMode, FileAccess fileAccess, FileShare fileShare)
        {
            var file = await this.ExecuteCommandAsync(
                new FileOpenCommand
                {
                    FileName = fileName,
                    FileMode = fileMode,
                    FileAccess = fileAccess,
                    FileShare = fileShare
                }
            ).ConfigureAwait(false);

            return new RemoteFileStream(this, file.Item1, file.Item2, fileAccess);
        }

        public Task<object> InvokeMethodAsync(MethodBase method, object instance, object[] parameters)
        {
            if (method == null)
                throw new ArgumentNullException(nameof(method));

            return this.ExecuteCommandAsync(new InvokeMethodCommand { Method = method, Instance = instance, Parameters = parameters });
        }

        /// <summary>
        /// Runs the job on the agent and returns its result; log lines and data it posts arrive
        /// through the job while it runs. Cancelling the token cancels the job on the agent.
        /// </summary>
        public async Task<object> ExecuteJobAsync(RemoteJob job, CancellationToken cancellationToken = default)
        {
            if (job == null)
                throw new ArgumentNullException(nameof(job));

            var jobId = Guid.NewGuid();
            job.Agent = this;
            job.JobId = jobId;
            job.PostData = data => this.PostCommandAsync(new JobDataCommand { JobId = jobId, Data = data });

            var command = new ExecuteJobCommand
            {
                JobId = jobId,
                Job = job,
                ProcessData = job.NotifyDataReceived
            };

            using (cancellationToken.Register(job.Cancel))
            {
                return await this.ExecuteCommandAsync(command).ConfigureAwait(false);
            }
        }
        public void CancelJob(Guid jobId)
        {
            this.PostCommandAsync(new CancelJobCommand { JobId = jobId });
        }

        /// <summary>
        /// A process to run on the agent (through a <see cref="ProcessJob"/>) once it is started.
        /// </summary>
        public IRemoteProcess CreateProcess(RemoteProcessStartInfo startInfo)
        {
            if (startInfo == null)
                throw new ArgumentNullException(nameof(startInfo));

            return new RemoteProcess(this, startInfo);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Privobex.Agents
{
    /// <summary>
    /// A process run on an agent by a <see cref="ProcessJob"/>: the job's output and error lines
    /// are raised here, its result is the exit code, and terminating cancels the job (which
    /// kills the process).
    /// </summary>
    internal sealed class RemoteProcess : IRemoteProcess
    {
        private readonly PrivobexAgentClient agent;
        private readonly ProcessJob job;
        private Task<object> task;

        public RemoteProcess(PrivobexAgentClient agent, RemoteProcessStartInfo startInfo)
        {
            this.agent = agent;
            this.job = new ProcessJob
            {
                FileName = startInfo.FileName,
                Arguments = startInfo.Arguments,
                WorkingDirectory = startInfo.WorkingDirectory,
                OutputFileName = startInfo.OutputFileName,
                EnvironmentVariables = new Dictionary<string, string>(startInfo.EnvironmentVariables)
            };
            // Events are re-raised with this object as sender, so subscribers see the
            // RemoteProcess and not the job.
            this.job.OutputDataReceived += (s, e) => this.OutputDataReceived?.Invoke(this, e);
            this.job.ErrorDataReceived += (s, e) => this.ErrorDataReceived?.Invoke(this, e);
        }

        public event EventHandler<ProcessDataReceivedEventArgs> OutputDataReceived;
        public event EventHandler<ProcessDataReceivedEventArgs> ErrorDataReceived;
        public event EventHandler Exited;

        public int? ExitCode { get; private set; }

        public void Start()
        {
            // A process can be started only once; a second Start throws.
            if (this.task != null)
                throw new InvalidOperationException("The process has already been started.");

            this.task = this.RunAsync();
        }
        public async Task WaitAsync(CancellationToken cancellationToken)
        {
            if (this.task == null)
                throw new InvalidOperationException("The process has not been started.");

            await this.task.WaitUnlessCanceledAsync(cancellationToken).ConfigureAwait(false);
        }
        public void Wait(CancellationToken cancellationToken) => this.WaitAsync(cancellationToken).WaitAndUnwrapExceptions();
        public void Terminate() => this.job.Cancel();
        public void Dispose() => this.job.Dispose();

        private async Task<object> RunAsync()
        {
            var result = await this.agent.ExecuteJobAsync(this.job).ConfigureAwait(false);
            // Unboxing throws if the job's result is not a boxed int. ExitCode then stays null,
            // Exited is not raised, and the fault surfaces through Wait.
            this.ExitCode = (int)result;
            // ExitCode is set first, so Exited handlers can read it.
            this.Exited?.Invoke(this, EventArgs.Empty);
            return result;
        }
    }
}

/*
 * Runs one shell command over an SSH session as a remote process. Start launches it on a pool
 * task, and the session's output and error callbacks are forwarded as events. ExitCode is set
 * before Exited is raised. Started and exited states are read from that one task, which the waits,
 * Terminate and Dispose all check. Terminate cancels the token handed to the session's command
 * call. Start may be called only once and must come before either wait.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Privobex.Agents;
using Privobex.Agents.Ssh;
using SshSession = Privobex.Agents.Ssh.Libssh2.Libssh2Session;

namespace Privobex.Otter.Extensions.Agents.Ssh
{
    internal sealed class SshProcess : IRemoteProcess
    {
        private SshSession session;
        private string fileName;
        private string arguments;
        private string workingDirectory;
        /// <summary>
        /// Its token goes to the session's command call, and Terminate cancels it.
        /// </summary>
        private CancellationTokenSource cancelSource = new CancellationTokenSource();
        private bool disposed;

        public SshProcess(RemoteProcessStartInfo startInfo, SshSession session)
        {
            this.session = session;
            this.fileName = startInfo.FileName;
            this.arguments = startInfo.Arguments;
            this.workingDirectory = startInfo.WorkingDirectory;
        }

        public event EventHandler<ProcessDataReceivedEventArgs> OutputDataReceived;
        public event EventHandler<ProcessDataReceivedEventArgs> ErrorDataReceived;
        public event EventHandler Exited;
        public int? ExitCode { get; private set; }

        private Task Task { get; set; }
        /// <summary>
        /// Start sets Task, so a non-null Task means started and a completed one means exited.
        /// </summary>
        private bool HasStarted => this.Task != null;
        private bool HasExited => this.Task?.IsCompleted ?? false;

        public async Task WaitAsync(CancellationToken cancellationToken)
        {
            if (!this.HasStarted)
                throw new InvalidOperationException("The process has not been started.");

            // The completion source lets cancellation end the wait even while the command is still
            // running.
            var tcs = new TaskCompletionSource<object>();

            using (var registration = cancellationToken.Register(() => tcs.TrySetResult(null)))
            {
                try
                {
                    // Faults from either task are swallowed. The only exception the caller gets is
                    // OperationCanceledException when the token was cancelled.
                    await Task.WhenAny(tcs.Task, this.Task).ConfigureAwait(false);
                }
                catch { }
            }

            cancellationToken.ThrowIfCancellationRequested();
        }
        public void Wait(CancellationToken cancellationToken)
        {
            if (!this.HasStarted)
                throw new InvalidOperationException("The process has not been started.");

            var tcs = new TaskCompletionSource<object>();

            using (var registration = cancellationToken.Register(() => tcs.TrySetResult(null)))
            {
                try
                {
                    // Blocks the calling thread until the command finishes or the token is
                    // cancelled, then follows the same rules as WaitAsync.
                    Task.WhenAny(tcs.Task, this.Task).Wait();
                }
                catch { }
            }

            cancellationToken.ThrowIfCancellationRequested();
        }
        public void Dispose()
        {
            // The flag makes repeated calls harmless. A running command is cancelled before the
            // token source is disposed.
            if (!this.disposed)
            {
                if (this.HasStarted && !this.HasExited)
                    this.Terminate();
                this.cancelSource.Dispose();
                this.disposed = true;
            }
        }
        public void Terminate()
        {
            if (this.HasStarted && !this.HasExited)
                this.cancelSource.Cancel();
        }
        public void Start()
        {
            if (this.HasStarted)
                throw new InvalidOperationException();

            // The task itself is what the started and exited checks inspect; a second Start
            // throws.
            this.Task = Task.Run(() => this.ExecuteProcessInternal());
        }
        private async Task ExecuteProcessInternal()
        {
            // The semicolons let the program run even if cd fails. Arguments are appended
            // unquoted, so the remote shell parses them. For directory /opt, file ls and arguments
            // -l, the command is: { cd "/opt"; "ls" -l; }.
            var command = "{ cd \"" + SshFileOperationsExecuter.EscapeQuoted(this.workingDirectory) + "\"; \"" + SshFileOperationsExecuter.EscapeQuoted(this.fileName) + "\" " + this.arguments + "; }";

            try
            {
                var exitCode = await this.session.ExecuteCommandAsync(command, this.ProcessOutput, this.ProcessError, cancelSource.Token).ConfigureAwait(false);
                this.ExitCode = exitCode;
            }
            catch
            {
                // Any exception from the command call, whatever its cause, leaves ExitCode as -1,
                // and Exited is still raised.
                this.ExitCode = -1;
            }

            this.Exited?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called by the session for output text and forwarded as an OutputDataReceived event.
        /// </summary>
        private void ProcessOutput(string s)
        {
            this.OutputDataReceived?.Invoke(this, new ProcessDataReceivedEventArgs(s));
        }
        private void ProcessError(string s)
        {
            this.ErrorDataReceived?.Invoke(this, new ProcessDataReceivedEventArgs(s));
        }
    }
}

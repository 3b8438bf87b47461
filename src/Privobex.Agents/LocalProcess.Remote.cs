namespace Privobex.Agents
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The <see cref="IRemoteProcess"/> members that <see cref="LocalProcess"/> offers under other
    /// shapes (<see cref="ExitCode"/>, <see cref="Task"/>, <see cref="Kill"/>).
    /// </summary>
    partial class LocalProcess
    {
        int? IRemoteProcess.ExitCode
        {
            get
            {
                lock (this.stateLock)
                {
                    return this.started && this.process.HasExited ? this.process.ExitCode : (int?)null;
                }
            }
        }

        async Task IRemoteProcess.WaitAsync(CancellationToken cancellationToken)
        {
            if (this.Task == null)
                throw new InvalidOperationException("The process has not been started.");

            await this.Task.WaitUnlessCanceledAsync(cancellationToken).ConfigureAwait(false);
        }
        void IRemoteProcess.Wait(CancellationToken cancellationToken) => ((IRemoteProcess)this).WaitAsync(cancellationToken).WaitAndUnwrapExceptions();
        void IRemoteProcess.Terminate() => this.Kill();
    }
}

/*
 * Represents an execution waiting for a pool server. Its Task ends with the assigned server, an
 * exception, or cancellation when the token fires; each path uses TrySet, so whichever comes first
 * wins.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Privobex.Otter.Execution.ResourcePools
{
    public sealed class QueuedExecutionInfo
    {
        private TaskCompletionSource<ServerInfo> tcs = new TaskCompletionSource<ServerInfo>();

        public QueuedExecutionInfo(int executionId, CancellationToken cancellationToken)
        {
            this.ExecutionId = executionId;
            cancellationToken.Register(this.SetCanceled);
        }

        public int ExecutionId { get; }
        public Task<ServerInfo> Task => this.tcs.Task;
        /// <summary>
        /// Completion runs through StartNew so that the awaiter's continuation does not run inline
        /// on the caller's thread, which may hold the pool lock.
        /// </summary>
        public void SetComplete(ServerInfo server) => System.Threading.Tasks.Task.Factory.StartNew(() => this.tcs.TrySetResult(server));
        public void SetException(Exception ex) => System.Threading.Tasks.Task.Factory.StartNew(() => this.tcs.TrySetException(ex));
        private void SetCanceled() => System.Threading.Tasks.Task.Factory.StartNew(() => this.tcs.TrySetCanceled());
        public override string ToString() => $"Exec: {this.ExecutionId}; Task: {this.tcs.Task.Status}";
    }
}

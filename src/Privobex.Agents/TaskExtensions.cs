using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Privobex
{
    /// <summary>
    /// Blocking waits and completion helpers for tasks.
    /// </summary>
    public static partial class TaskExtensions
    {
        /// <summary>
        /// Waits for the task and throws its own exception (not an AggregateException).
        /// </summary>
        public static void WaitAndUnwrapExceptions(this Task task) => task.GetAwaiter().GetResult();
        public static T WaitAndUnwrapExceptions<T>(this Task<T> task) => task.GetAwaiter().GetResult();
        /// <summary>
        /// The result of the task, throwing its own exception (not an AggregateException).
        /// </summary>
        public static T Result<T>(Task<T> task) => task.GetAwaiter().GetResult();
        /// <summary>
        /// Waits for the task; a cancelled token ends the wait, not the task, with an
        /// OperationCanceledException.
        /// </summary>
        public static async Task WaitUnlessCanceledAsync(this Task task, CancellationToken cancellationToken)
        {
            var canceled = new TaskCompletionSource<object>();
            using (cancellationToken.Register(() => canceled.TrySetResult(null)))
            {
                await Task.WhenAny(task, canceled.Task).ConfigureAwait(false);
            }

            cancellationToken.ThrowIfCancellationRequested();
            await task.ConfigureAwait(false);
        }

        /// <summary>
        /// Completes the source on the thread pool, so the awaiting code does not run on (and
        /// block) the caller's thread.
        /// </summary>
        public static void QueueTrySetResult<T>(this TaskCompletionSource<T> source, T result) => Task.Run(() => source.TrySetResult(result));
        public static void QueueTrySetException<T>(this TaskCompletionSource<T> source, Exception exception) => Task.Run(() => source.TrySetException(exception));
        public static void QueueTrySetCanceled<T>(this TaskCompletionSource<T> source) => Task.Run(() => source.TrySetCanceled());
    }
}

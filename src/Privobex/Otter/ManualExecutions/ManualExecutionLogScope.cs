/*
 * Routes log messages for one manual execution into the database as nested scopes keyed by
 * execution id and sequence number. Each scope logs under its own sequence, opens children beneath
 * it, and is marked complete on disposal.
 */
using Privobex.Otter.Data;
using System;
using InedoLog = Inedo.Diagnostics;
using static Privobex.PrivobexLib;

namespace Privobex.Otter.ManualExecutions
{
    public sealed class ManualExecutionLogScope : InedoLog::ILogSink, IDisposable
    {
        /// <summary>
        /// Static, so database writes from every scope in the process share this one lock.
        /// </summary>
        private static readonly object LogLock = new object();

        private readonly int executionId;
        private readonly int sequence;

        private bool disposed;

        public ManualExecutionLogScope(int executionId, int sequence)
        {
            this.executionId = executionId;
            this.sequence = sequence;
        }

        public void Log(InedoLog::IMessage message)
        {
            // Messages after completion are dropped silently instead of throwing.
            if (this.disposed)
                return;

            lock (LogLock)
            {
                DB.Executions_AddLogEntry(
                    this.executionId,
                    this.sequence,
                    (int)message.Level,
                    UTF8Encoding.GetBytes(message.Message),
                    DateTime.UtcNow
                );
            }
        }

        public ManualExecutionLogScope CreateChildScope(string name)
        {
            if (this.disposed)
                throw new ObjectDisposedException(nameof(ManualExecutionLogScope));

            lock (LogLock)
            {
                // Passing this scope's sequence as the parent nests the child's new sequence
                // beneath it.
                var newSeq = DB.Executions_CreateLogScope(
                    this.executionId,
                    UTF8Encoding.GetBytes(name),
                    this.sequence,
                    DateTime.UtcNow,
                    null
                ).Value;

                return new ManualExecutionLogScope(this.executionId, newSeq);
            }
        }

        /// <summary>
        /// Explicit implementation: only a using block or an IDisposable cast completes the scope.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (!this.disposed)
            {
                lock (LogLock)
                {
                    DB.Executions_CompleteLogScope(
                        this.executionId,
                        this.sequence,
                        DateTime.UtcNow
                    );
                }

                // Set only after the database call returns, so a throwing completion can be
                // retried.
                this.disposed = true;
            }
        }
    }
}

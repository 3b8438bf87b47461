using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Inedo.Diagnostics;
using Inedo.Serialization;
using Privobex.Otter.Data;
using Privobex.Otter.GeneralExecutions;

namespace Privobex.Otter.Execution
{
    /// <summary>
    /// The service's <see cref="TaskRunnerNames.ExecutionDispatcherRunner"/>: runs the pending general
    /// executions of its cluster node and cancels the running ones that are marked for cancelling.
    /// Job and routine-configuration executions are left alone.
    /// </summary>
    public sealed class ExecutionDispatcher
    {
        /// <summary>
        /// This is the sleep between polls. Cancelling the token ends the wait early.
        /// </summary>
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(1);

        private readonly int? clusterNodeId;
        /// <summary>
        /// Each entry is keyed by execution id and lasts from dispatch until the finally in
        /// ExecuteAsync removes it. The ContainsKey check uses it so a pending execution seen on
        /// later polls is not started twice.
        /// </summary>
        private readonly ConcurrentDictionary<int, (Task Task, CancellationTokenSource Cancellation)> running = new ConcurrentDictionary<int, (Task, CancellationTokenSource)>();

        public ExecutionDispatcher(int? clusterNodeId) => this.clusterNodeId = clusterNodeId;

        /// <summary>
        /// Completes what an earlier run left executing, then polls until the token is cancelled;
        /// the running executions are then cancelled and awaited.
        /// </summary>
        public async Task RunAsync(CancellationToken cancellationToken)
        {
            // This runs once before the first poll. It is outside the try, so a failure here
            // faults RunAsync before anything is dispatched.
            await DB.Executions_ServiceStartCleanupAsync().ConfigureAwait(false);
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // A failed query or dispatch is logged and retried on the next poll, so one
                    // failure does not end the loop.
                    foreach (var execution in await DB.Executions_GetExecutionsToExecuteOrCancelAsync(this.clusterNodeId).ConfigureAwait(false))
                    {
                        if (execution.ExecutionRunState_Code == Domains.ExecutionRunState.Pending && execution.ExecutionType_Code == Domains.ExecutionType.General && !this.running.ContainsKey(execution.Execution_Id))
                        {
                            var cancellation = new CancellationTokenSource();
                            this.running[execution.Execution_Id] = (this.ExecuteAsync(execution, cancellation.Token), cancellation);
                        }

                        // Only runs in this process can be cancelled; other ids are skipped. The
                        // flag stays set across polls, so Cancel may be called again each time,
                        // and a repeated Cancel has no further effect.
                        if (execution.CanceledBy_User_Name != null && this.running.TryGetValue(execution.Execution_Id, out var run))
                            run.Cancellation.Cancel();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(MessageLevel.Error, "Unable to dispatch executions: " + ex.Message, TaskRunnerNames.ExecutionDispatcherRunner, ex.ToString());
                }

                // WhenAny wraps the delay so that a cancelled delay does not throw. The loop
                // condition then ends the loop.
                await Task.WhenAny(Task.Delay(PollInterval, cancellationToken)).ConfigureAwait(false);
            }

            // Values is a snapshot. ExecuteAsync catches its own exceptions, so WhenAll waits for
            // the cancelled runs rather than throwing their errors.
            foreach (var run in this.running.Values)
                run.Cancellation.Cancel();
            await Task.WhenAll(this.running.Values.Select(r => r.Task)).ConfigureAwait(false);
        }

        /// <summary>
        /// Runs the execution's <see cref="GeneralExecution"/> (its persisted object XML) and
        /// completes it with the status of the highest level in its log; an exception is logged as
        /// an error.
        /// </summary>
        private async Task ExecuteAsync(Data.Tables.Executions_Extended execution, CancellationToken cancellationToken)
        {
            // Returns to the dispatcher before any work, so that it records the run first.
            await Task.Yield();
            int executionId = execution.Execution_Id;
            try
            {
                // If this throws, no log scope is opened, CompleteExecutionAsync is skipped, and
                // only the outer catch logs the failure.
                await DB.Executions_BeginExecutionAsync(executionId).ConfigureAwait(false);
                using (var log = ScopedExecutionLog.Create(executionId, execution.ExecutionType_Name))
                {
                    try
                    {
                        // A configuration that is not a GeneralExecution throws
                        // InvalidCastException here. That is written to the execution's own log
                        // like any other failure.
                        var generalExecution = (GeneralExecution)Persistence.DeserializeFromPersistedObjectXml(execution.Execution_Configuration);
                        await generalExecution.ExecuteAsync(new GeneralExecutionContext(executionId, cancellationToken, log)).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        // The short line is used only when this run's own token caused the cancel.
                        // Either way it is logged at error level, so the status becomes Error.
                        log.LogError(ex is OperationCanceledException && cancellationToken.IsCancellationRequested ? "The execution was canceled." : ex.ToString());
                    }
                }

                // This takes the maximum over all scopes. With no entries the maximum is null and
                // counts as 0, giving Normal; for example, one warning plus one error gives Error.
                var highest = (await DB.Executions_GetExecutionLogScopesAsync(executionId).ConfigureAwait(false)).Max(s => s.HighestLogEntry_Level) ?? 0;
                var status = highest >= (int)MessageLevel.Error ? Domains.ExecutionStatus.Error
                    : highest >= (int)MessageLevel.Warning ? Domains.ExecutionStatus.Warning
                    : Domains.ExecutionStatus.Normal;
                await DB.Executions_CompleteExecutionAsync(executionId, DateTime.UtcNow, status).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.Log(MessageLevel.Error, $"Execution {executionId} could not be run: {ex.Message}", TaskRunnerNames.ExecutionDispatcherRunner, ex.ToString());
            }
            finally
            {
                // The entry is removed even on failure, so shutdown never waits for a finished
                // run.
                this.running.TryRemove(executionId, out _);
            }
        }

        /// <summary>
        /// This hands the run its id, token and top log scope. ExecuteAsync disposes that log once
        /// the run returns, so it must not be used after that.
        /// </summary>
        private sealed class GeneralExecutionContext : IGeneralExecutionContext
        {
            public GeneralExecutionContext(int executionId, CancellationToken cancellationToken, ScopedExecutionLog log)
            {
                this.ExecutionId = executionId;
                this.CancellationToken = cancellationToken;
                this.Log = log;
            }

            public int ExecutionId { get; }
            public CancellationToken CancellationToken { get; }
            public ScopedExecutionLog Log { get; }
        }
    }
}

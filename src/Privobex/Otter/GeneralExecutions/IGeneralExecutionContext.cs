/*
 * Exposes a general execution's id, the cancellation token its work should observe, and its scoped
 * log.
 */
using System.Threading;
using Privobex.Otter.Execution;

namespace Privobex.Otter.GeneralExecutions
{
    public interface IGeneralExecutionContext
    {
        int ExecutionId { get; }
        CancellationToken CancellationToken { get; }
        ScopedExecutionLog Log { get; }
    }
}

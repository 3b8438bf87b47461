using System.Threading;
using Privobex.Otter.Execution;

namespace Privobex.Otter.ManualExecutions
{
    /// <summary>
    /// Supplies a manual execution's numeric ID, cancellation token and scoped log.
    /// </summary>
    public interface IManualExecutionContext
    {
        int ExecutionId { get; }
        CancellationToken CancellationToken { get; }
        ScopedExecutionLog Log { get; }
    }
}

/*
 * Ambient context for the current run: nullable execution, environment, server, role and job ids,
 * plus the environment name and raft repository.
 */
using Privobex.Extensibility.RaftRepositories;

namespace Privobex.Otter
{
    public interface IOtterContext
    {
        int? ExecutionId { get; }
        int? EnvironmentId { get; }
        int? ServerId { get; }
        int? ServerRoleId { get; }
        int? JobId { get; }
        string EnvironmentName { get; }
        RaftRepository2 Raft { get; }
    }
}

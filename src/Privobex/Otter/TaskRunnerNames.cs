/*
 * Display names for background task runners, kept in one place so every reference uses the same
 * string.
 */
namespace Privobex.Otter
{
    public static class TaskRunnerNames
    {
        /// <summary>
        /// These public constants are inlined into callers at compile time, so a changed value
        /// reaches other assemblies only after they are recompiled.
        /// </summary>
        public const string ExecutionDispatcherRunner = "Execution Dispatcher";
        public const string InfrastructureSyncRunner = "Infrastrucure Sync";
        public const string RecurringJobDispatcherRunner = "Job Dispatcher";
        public const string LogRetentionTaskRunner = "Log Retention";
        public const string ProxyConfigurationRunner = "Proxy Configuration";
        public const string RaftAnalysisRunner = "Raft Analyzer";
        public const string RoutineConfigurationRunner = "Routine Configuration";
        public const string ServerCheckerRunner = "Server Checker";
        public const string UpdateCheckerRunner = "Update Checker";
    }
}

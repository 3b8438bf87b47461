/*
 * Exposes database operations for executions, jobs, log messages, rafts, secure resources and
 * security as static methods, and each one forwards its arguments unchanged to the method of the
 * same name on Context.Default. Every operation comes in a synchronous form and an Async form that
 * take the same parameters. The synchronous forms that return lists copy the result with ToList
 * before returning it. The Async forms hand back Context.Default's task directly, with no await
 * and no ToList. No arguments are checked, defaulted beyond the declared optional nulls, or
 * transformed here.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Privobex.Data;

namespace Privobex.Otter.Data
{
    public static partial class DB
    {
        /// <summary>
        /// Forwards the execution id to Context.Default and copies the returned sequence into a
        /// list with ToList. The whole result is therefore enumerated inside this call, and any
        /// exception raised while enumerating surfaces here rather than in the caller's later loop.
        /// A null id is passed through unchanged.
        /// </summary>
        public static IList<Tables.ScopedExecutionLogs> Executions_GetExecutionLogScopes(int? Execution_Id)
        {
            return Context.Default.Executions_GetExecutionLogScopes(Execution_Id).ToList();
        }
        /// <summary>
        /// The async counterpart has no ToList step and returns Context.Default's task as is; that
        /// task already yields an IList. The method is not marked async and does not await, so an
        /// exception thrown synchronously before Context.Default returns a task propagates straight
        /// out of this call instead of being stored in a task.
        /// </summary>
        public static Task<IList<Tables.ScopedExecutionLogs>> Executions_GetExecutionLogScopesAsync(int? Execution_Id)
        {
            return Context.Default.Executions_GetExecutionLogScopesAsync(Execution_Id);
        }
        /// <summary>
        /// All four filters default to null and are forwarded positionally in declaration order.
        /// The three code parameters are all strings, so reordering them in the call without
        /// reordering the signature would still compile while silently swapping filters.
        /// </summary>
        public static IList<Tables.Executions_Extended> Executions_GetExecutions(int? Execution_Count = null, string ExecutionRunState_Code = null, string ExecutionStatus_Code = null, string ExecutionType_Code = null)
        {
            return Context.Default.Executions_GetExecutions(Execution_Count, ExecutionRunState_Code, ExecutionStatus_Code, ExecutionType_Code).ToList();
        }
        /// <summary>
        /// Takes the same filters with the same null defaults as the synchronous version, so
        /// callers can move between the two without changing arguments. The returned task is not
        /// awaited here.
        /// </summary>
        public static Task<IList<Tables.Executions_Extended>> Executions_GetExecutionsAsync(int? Execution_Count = null, string ExecutionRunState_Code = null, string ExecutionStatus_Code = null, string ExecutionType_Code = null)
        {
            return Context.Default.Executions_GetExecutionsAsync(Execution_Count, ExecutionRunState_Code, ExecutionStatus_Code, ExecutionType_Code);
        }
        /// <summary>
        /// Server_Id has no default, so callers must supply it, though it may be null. The
        /// remaining filters mirror Executions_GetExecutions and are forwarded in the same order
        /// after it. The result is copied with ToList before returning.
        /// </summary>
        public static IList<Tables.Executions_Extended> Executions_GetExecutionsForServer(
            int? Server_Id,
            int? Execution_Count = null,
            string ExecutionRunState_Code = null,
            string ExecutionStatus_Code = null,
            string ExecutionType_Code = null
        ){
            return Context.Default.Executions_GetExecutionsForServer(Server_Id, Execution_Count, ExecutionRunState_Code, ExecutionStatus_Code, ExecutionType_Code).ToList();
        }
        /// <summary>
        /// The task from Context.Default is returned untouched, so results, and errors raised
        /// inside the operation, are only observed when the caller awaits it.
        /// </summary>
        public static Task<IList<Tables.Executions_Extended>> Executions_GetExecutionsForServerAsync(
            int? Server_Id,
            int? Execution_Count = null,
            string ExecutionRunState_Code = null,
            string ExecutionStatus_Code = null,
            string ExecutionType_Code = null
        ){
            return Context.Default.Executions_GetExecutionsForServerAsync(Server_Id, Execution_Count, ExecutionRunState_Code, ExecutionStatus_Code, ExecutionType_Code);
        }
        /// <summary>
        /// ClusterNode_Id is optional and defaults to null, and it is handed to Context.Default
        /// untouched; this wrapper applies no node filtering of its own. ToList enumerates the full
        /// result before the list is returned.
        /// </summary>
        public static IList<Tables.Executions_Extended> Executions_GetExecutionsToExecuteOrCancel(int? ClusterNode_Id = null)
        {
            return Context.Default.Executions_GetExecutionsToExecuteOrCancel(ClusterNode_Id).ToList();
        }
        public static Task<IList<Tables.Executions_Extended>> Executions_GetExecutionsToExecuteOrCancelAsync(int? ClusterNode_Id = null)
        {
            return Context.Default.Executions_GetExecutionsToExecuteOrCancelAsync(ClusterNode_Id);
        }
        /// <summary>
        /// Gets log entries in an execution's scope
        /// </summary>
        public static IList<Tables.ScopedExecutionLogEntries> Executions_GetLogEntries(int? Execution_Id, int? Scope_Sequence, int? Minimum_Scope_HighestLogEntry_Level, YNIndicator? IncludeDebug_Indicator)
        {
            // The first three arguments are all int?, so swapping any two of them in this call
            // would still compile. The call keeps them in declaration order, followed by the debug
            // indicator. Results are copied to a list here.
            return Context.Default.Executions_GetLogEntries(Execution_Id, Scope_Sequence, Minimum_Scope_HighestLogEntry_Level, IncludeDebug_Indicator).ToList();
        }
        /// <summary>
        /// Gets log entries in an execution's scope
        /// </summary>
        public static Task<IList<Tables.ScopedExecutionLogEntries>> Executions_GetLogEntriesAsync(int? Execution_Id, int? Scope_Sequence, int? Minimum_Scope_HighestLogEntry_Level, YNIndicator? IncludeDebug_Indicator)
        {
            // Returns Context.Default's task unchanged, without await or ToList.
            return Context.Default.Executions_GetLogEntriesAsync(Execution_Id, Scope_Sequence, Minimum_Scope_HighestLogEntry_Level, IncludeDebug_Indicator);
        }
        /// <summary>
        /// Minimum_LogEntry_Sequence is forwarded as given, with no check here on its range. The
        /// list is built with ToList before it is returned.
        /// </summary>
        public static IList<Tables.ScopedExecutionLogEntries> Executions_GetPartialExecutionLog(int? Execution_Id, int? Minimum_LogEntry_Sequence, YNIndicator? IncludeDebug_Indicator)
        {
            return Context.Default.Executions_GetPartialExecutionLog(Execution_Id, Minimum_LogEntry_Sequence, IncludeDebug_Indicator).ToList();
        }
        public static Task<IList<Tables.ScopedExecutionLogEntries>> Executions_GetPartialExecutionLogAsync(int? Execution_Id, int? Minimum_LogEntry_Sequence, YNIndicator? IncludeDebug_Indicator)
        {
            return Context.Default.Executions_GetPartialExecutionLogAsync(Execution_Id, Minimum_LogEntry_Sequence, IncludeDebug_Indicator);
        }
        /// <summary>
        /// Takes no arguments and returns nothing. A caller learns of failure only through an
        /// exception from Context.Default, and nothing is caught here.
        /// </summary>
        public static void Executions_ServiceStartCleanup()
        {
            Context.Default.Executions_ServiceStartCleanup();
        }
        /// <summary>
        /// Returns the task without awaiting it. A caller that discards the task will not observe a
        /// failure of the cleanup.
        /// </summary>
        public static Task Executions_ServiceStartCleanupAsync()
        {
            return Context.Default.Executions_ServiceStartCleanupAsync();
        }
        /// <summary>
        /// Both ids are nullable and forwarded as given. This wrapper does not check that either
        /// one is set.
        /// </summary>
        public static void Executions_SetLatestOnServerRole(int? ServerRole_Id, int? LatestRemediation_Execution_Id)
        {
            Context.Default.Executions_SetLatestOnServerRole(ServerRole_Id, LatestRemediation_Execution_Id);
        }
        public static Task Executions_SetLatestOnServerRoleAsync(int? ServerRole_Id, int? LatestRemediation_Execution_Id)
        {
            return Context.Default.Executions_SetLatestOnServerRoleAsync(ServerRole_Id, LatestRemediation_Execution_Id);
        }
        /// <summary>
        /// ServerId_Csv is passed as a single string and is neither split nor validated here, so
        /// its formatting is up to the caller. Both execution ids default to null. A call with only
        /// the csv therefore still reaches Context.Default with two null ids.
        /// </summary>
        public static void Executions_SetLatestOnServers(string ServerId_Csv, int? LatestCollection_Execution_Id = null, int? LatestRemediation_Execution_Id = null)
        {
            Context.Default.Executions_SetLatestOnServers(ServerId_Csv, LatestCollection_Execution_Id, LatestRemediation_Execution_Id);
        }
        /// <summary>
        /// Takes the same arguments and null defaults as the synchronous form. The task is returned
        /// without await.
        /// </summary>
        public static Task Executions_SetLatestOnServersAsync(string ServerId_Csv, int? LatestCollection_Execution_Id = null, int? LatestRemediation_Execution_Id = null)
        {
            return Context.Default.Executions_SetLatestOnServersAsync(ServerId_Csv, LatestCollection_Execution_Id, LatestRemediation_Execution_Id);
        }
        /// <summary>
        /// LastRun_Date defaults to null, so a caller that only changes the state sends no date.
        /// JobState_Code is a free string that is not checked against any set of codes here.
        /// </summary>
        public static void Executions_UpdateJobState(int? Job_Id, string JobState_Code, DateTime? LastRun_Date = null)
        {
            Context.Default.Executions_UpdateJobState(Job_Id, JobState_Code, LastRun_Date);
        }
        public static Task Executions_UpdateJobStateAsync(int? Job_Id, string JobState_Code, DateTime? LastRun_Date = null)
        {
            return Context.Default.Executions_UpdateJobStateAsync(Job_Id, JobState_Code, LastRun_Date);
        }
        public static void HandleError()
        {
            Context.Default.HandleError();
        }
        public static Task HandleErrorAsync()
        {
            return Context.Default.HandleErrorAsync();
        }
        /// <summary>
        /// Returns a single Outputs object rather than a sequence, so neither form has a ToList
        /// step.
        /// </summary>
        public static Outputs.Infrastructure_GetInfrastructure Infrastructure_GetInfrastructure()
        {
            return Context.Default.Infrastructure_GetInfrastructure();
        }
        public static Task<Outputs.Infrastructure_GetInfrastructure> Infrastructure_GetInfrastructureAsync()
        {
            return Context.Default.Infrastructure_GetInfrastructureAsync();
        }
        /// <summary>
        /// Only Job_Name is required; the other five arguments default to null and are forwarded
        /// positionally. The int? from Context.Default is returned unchanged, and since the type
        /// allows null, callers should handle it.
        /// </summary>
        public static int? Jobs_CreateNonRecurringJob(string Job_Name, string Job_Configuration = null, string TriggeredByTemplate_Name = null, DateTime? Start_Date = null, string CreatedBy_User_Name = null, int? Execution_Id = null)
        {
            return Context.Default.Jobs_CreateNonRecurringJob(Job_Name, Job_Configuration, TriggeredByTemplate_Name, Start_Date, CreatedBy_User_Name, Execution_Id);
        }
        public static Task<int?> Jobs_CreateNonRecurringJobAsync(string Job_Name, string Job_Configuration = null, string TriggeredByTemplate_Name = null, DateTime? Start_Date = null, string CreatedBy_User_Name = null, int? Execution_Id = null)
        {
            return Context.Default.Jobs_CreateNonRecurringJobAsync(Job_Name, Job_Configuration, TriggeredByTemplate_Name, Start_Date, CreatedBy_User_Name, Execution_Id);
        }
        /// <summary>
        /// Job_Id is last and defaults to null. It is forwarded with the name and configuration,
        /// and the int? result is handed back unchanged.
        /// </summary>
        public static int? Jobs_CreateRecurringJob(string Job_Name, string Job_Configuration, int? Job_Id = null)
        {
            return Context.Default.Jobs_CreateRecurringJob(Job_Name, Job_Configuration, Job_Id);
        }
        public static Task<int?> Jobs_CreateRecurringJobAsync(string Job_Name, string Job_Configuration, int? Job_Id = null)
        {
            return Context.Default.Jobs_CreateRecurringJobAsync(Job_Name, Job_Configuration, Job_Id);
        }
        /// <summary>
        /// The nullable Job_Id is forwarded without a null check.
        /// </summary>
        public static void Jobs_DeleteJob(int? Job_Id)
        {
            Context.Default.Jobs_DeleteJob(Job_Id);
        }
        public static Task Jobs_DeleteJobAsync(int? Job_Id)
        {
            return Context.Default.Jobs_DeleteJobAsync(Job_Id);
        }
        /// <summary>
        /// Returns one Tables.Jobs_Extended directly from Context.Default. The wrapper adds no
        /// handling for a job id that matches nothing.
        /// </summary>
        public static Tables.Jobs_Extended Jobs_GetJob(int? Job_Id)
        {
            return Context.Default.Jobs_GetJob(Job_Id);
        }
        public static Task<Tables.Jobs_Extended> Jobs_GetJobAsync(int? Job_Id)
        {
            return Context.Default.Jobs_GetJobAsync(Job_Id);
        }
        /// <summary>
        /// All three filters are optional. Execution_Count and Server_Id are both int?, so swapping
        /// them compiles but changes meaning. Results are copied with ToList.
        /// </summary>
        public static IList<Tables.Executions_Extended> Jobs_GetJobHistory(int? Execution_Count = null, int? Server_Id = null, string ExecutionStatus_Code = null)
        {
            return Context.Default.Jobs_GetJobHistory(Execution_Count, Server_Id, ExecutionStatus_Code).ToList();
        }
        public static Task<IList<Tables.Executions_Extended>> Jobs_GetJobHistoryAsync(int? Execution_Count = null, int? Server_Id = null, string ExecutionStatus_Code = null)
        {
            return Context.Default.Jobs_GetJobHistoryAsync(Execution_Count, Server_Id, ExecutionStatus_Code);
        }
        /// <summary>
        /// EnvironmentId_Csv is required and comes first, ahead of the same three optional filters
        /// as Jobs_GetJobHistory. The string is forwarded unparsed.
        /// </summary>
        public static IList<Tables.Executions_Extended> Jobs_GetJobHistoryForEnvironments(string EnvironmentId_Csv, int? Execution_Count = null, int? Server_Id = null, string ExecutionStatus_Code = null)
        {
            return Context.Default.Jobs_GetJobHistoryForEnvironments(EnvironmentId_Csv, Execution_Count, Server_Id, ExecutionStatus_Code).ToList();
        }
        public static Task<IList<Tables.Executions_Extended>> Jobs_GetJobHistoryForEnvironmentsAsync(string EnvironmentId_Csv, int? Execution_Count = null, int? Server_Id = null, string ExecutionStatus_Code = null)
        {
            return Context.Default.Jobs_GetJobHistoryForEnvironmentsAsync(EnvironmentId_Csv, Execution_Count, Server_Id, ExecutionStatus_Code);
        }
        /// <summary>
        /// Takes no parameters and yields Jobs_Extended rows, unlike the other history methods,
        /// which yield Executions_Extended. The rows are materialized with ToList.
        /// </summary>
        public static IList<Tables.Jobs_Extended> Jobs_GetJobHistoryForTemplates()
        {
            return Context.Default.Jobs_GetJobHistoryForTemplates().ToList();
        }
        public static Task<IList<Tables.Jobs_Extended>> Jobs_GetJobHistoryForTemplatesAsync()
        {
            return Context.Default.Jobs_GetJobHistoryForTemplatesAsync();
        }
        /// <summary>
        /// Accepts both a single JobState_Code and JobState_CodesCsv and forwards both as given.
        /// This wrapper neither combines them nor checks that only one is set.
        /// </summary>
        public static IList<Tables.Jobs_Extended> Jobs_GetJobs(string JobState_Code = null, int? Job_Count = null, string JobState_CodesCsv = null)
        {
            return Context.Default.Jobs_GetJobs(JobState_Code, Job_Count, JobState_CodesCsv).ToList();
        }
        public static Task<IList<Tables.Jobs_Extended>> Jobs_GetJobsAsync(string JobState_Code = null, int? Job_Count = null, string JobState_CodesCsv = null)
        {
            return Context.Default.Jobs_GetJobsAsync(JobState_Code, Job_Count, JobState_CodesCsv);
        }
        /// <summary>
        /// Disabled_Indicator is a nullable YNIndicator defaulting to null, so omitting it sends
        /// null rather than either indicator value.
        /// </summary>
        public static void Jobs_UpdateRecurringJobConfiguration(int? Job_Id, string Job_Name, string Job_Configuration, YNIndicator? Disabled_Indicator = null)
        {
            Context.Default.Jobs_UpdateRecurringJobConfiguration(Job_Id, Job_Name, Job_Configuration, Disabled_Indicator);
        }
        /// <summary>
        /// Takes the same arguments as the synchronous update. The task is returned without await.
        /// </summary>
        public static Task Jobs_UpdateRecurringJobConfigurationAsync(int? Job_Id, string Job_Name, string Job_Configuration, YNIndicator? Disabled_Indicator = null)
        {
            return Context.Default.Jobs_UpdateRecurringJobConfigurationAsync(Job_Id, Job_Name, Job_Configuration, Disabled_Indicator);
        }
        /// <summary>
        /// Only Message_Text is required; the seven optional arguments, including the Details_Bytes
        /// array, are forwarded positionally. Job_Id, Server_Id and Environment_Id are adjacent
        /// int? parameters, so the order in the call must match the declaration exactly.
        /// </summary>
        public static void LogMessages_AddMessage(string Message_Text, int? Message_Level = null, string Category_Name = null, byte[] Details_Bytes = null, YNIndicator? ShowNotification_Indicator = null, int? Job_Id = null, int? Server_Id = null, int? Environment_Id = null)
        {
            Context.Default.LogMessages_AddMessage(Message_Text, Message_Level, Category_Name, Details_Bytes, ShowNotification_Indicator, Job_Id, Server_Id, Environment_Id);
        }
        public static Task LogMessages_AddMessageAsync(string Message_Text, int? Message_Level = null, string Category_Name = null, byte[] Details_Bytes = null, YNIndicator? ShowNotification_Indicator = null, int? Job_Id = null, int? Server_Id = null, int? Environment_Id = null)
        {
            return Context.Default.LogMessages_AddMessageAsync(Message_Text, Message_Level, Category_Name, Details_Bytes, ShowNotification_Indicator, Job_Id, Server_Id, Environment_Id);
        }
        /// <summary>
        /// LogMessage_Id defaults to null, so calling with no argument still invokes the delete,
        /// with a null id.
        /// </summary>
        public static void LogMessages_DeleteMessages(int? LogMessage_Id = null)
        {
            Context.Default.LogMessages_DeleteMessages(LogMessage_Id);
        }
        public static Task LogMessages_DeleteMessagesAsync(int? LogMessage_Id = null)
        {
            return Context.Default.LogMessages_DeleteMessagesAsync(LogMessage_Id);
        }
        public static IList<Tables.LogMessages_Categories> LogMessages_GetCategories()
        {
            return Context.Default.LogMessages_GetCategories().ToList();
        }
        public static Task<IList<Tables.LogMessages_Categories>> LogMessages_GetCategoriesAsync()
        {
            return Context.Default.LogMessages_GetCategoriesAsync();
        }
        /// <summary>
        /// This is a single-row lookup returned directly; there is no ToList because the result is
        /// not a sequence.
        /// </summary>
        public static Tables.LogMessages_Extended LogMessages_GetMessage(int? LogMessage_Id)
        {
            return Context.Default.LogMessages_GetMessage(LogMessage_Id);
        }
        public static Task<Tables.LogMessages_Extended> LogMessages_GetMessageAsync(int? LogMessage_Id)
        {
            return Context.Default.LogMessages_GetMessageAsync(LogMessage_Id);
        }
        /// <summary>
        /// Row_Count is required but nullable. It and the five filters are forwarded as given, with
        /// no bound check on the count here.
        /// </summary>
        public static IList<Tables.LogMessages_Extended> LogMessages_GetMessages(int? Row_Count, int? Message_Level = null, string Category_Name = null, int? Job_Id = null, int? Server_Id = null, int? Environment_Id = null)
        {
            return Context.Default.LogMessages_GetMessages(Row_Count, Message_Level, Category_Name, Job_Id, Server_Id, Environment_Id).ToList();
        }
        public static Task<IList<Tables.LogMessages_Extended>> LogMessages_GetMessagesAsync(int? Row_Count, int? Message_Level = null, string Category_Name = null, int? Job_Id = null, int? Server_Id = null, int? Environment_Id = null)
        {
            return Context.Default.LogMessages_GetMessagesAsync(Row_Count, Message_Level, Category_Name, Job_Id, Server_Id, Environment_Id);
        }
        /// <summary>
        /// Raft_Id defaults to null and comes last, and the int? from Context.Default is returned
        /// unchanged. RestrictToPipelineRafts_Indicator has no default, so callers must pass it
        /// explicitly, even if null.
        /// </summary>
        public static int? Rafts_CreateOrUpdateRaft(string Raft_Name, int? Environment_Id, string Raft_Configuration, YNIndicator? RestrictToPipelineRafts_Indicator, int? Raft_Id = null)
        {
            return Context.Default.Rafts_CreateOrUpdateRaft(Raft_Name, Environment_Id, Raft_Configuration, RestrictToPipelineRafts_Indicator, Raft_Id);
        }
        public static Task<int?> Rafts_CreateOrUpdateRaftAsync(string Raft_Name, int? Environment_Id, string Raft_Configuration, YNIndicator? RestrictToPipelineRafts_Indicator, int? Raft_Id = null)
        {
            return Context.Default.Rafts_CreateOrUpdateRaftAsync(Raft_Name, Environment_Id, Raft_Configuration, RestrictToPipelineRafts_Indicator, Raft_Id);
        }
        /// <summary>
        /// Seven arguments are forwarded positionally. Raft_Id and RaftItemType_Code are adjacent
        /// int? values, so a swap would compile. The Content_Bytes array reference is passed on as
        /// received.
        /// </summary>
        public static int? Rafts_CreateOrUpdateRaftItem(int? Raft_Id, int? RaftItemType_Code, string RaftItem_Name, DateTime? ModifiedOn_Date, string ModifiedBy_User_Name, byte[] Content_Bytes, int? RaftItem_Id = null)
        {
            return Context.Default.Rafts_CreateOrUpdateRaftItem(Raft_Id, RaftItemType_Code, RaftItem_Name, ModifiedOn_Date, ModifiedBy_User_Name, Content_Bytes, RaftItem_Id);
        }
        public static Task<int?> Rafts_CreateOrUpdateRaftItemAsync(int? Raft_Id, int? RaftItemType_Code, string RaftItem_Name, DateTime? ModifiedOn_Date, string ModifiedBy_User_Name, byte[] Content_Bytes, int? RaftItem_Id = null)
        {
            return Context.Default.Rafts_CreateOrUpdateRaftItemAsync(Raft_Id, RaftItemType_Code, RaftItem_Name, ModifiedOn_Date, ModifiedBy_User_Name, Content_Bytes, RaftItem_Id);
        }
        /// <summary>
        /// All four arguments are required. Variable_Value is sent as text alongside
        /// ValueType_Code, and no conversion of the value by its type code happens here.
        /// </summary>
        public static void Rafts_CreateOrUpdateRaftVariable(int? Raft_Id, string Variable_Name, string ValueType_Code, string Variable_Value)
        {
            Context.Default.Rafts_CreateOrUpdateRaftVariable(Raft_Id, Variable_Name, ValueType_Code, Variable_Value);
        }
        public static Task Rafts_CreateOrUpdateRaftVariableAsync(int? Raft_Id, string Variable_Name, string ValueType_Code, string Variable_Value)
        {
            return Context.Default.Rafts_CreateOrUpdateRaftVariableAsync(Raft_Id, Variable_Name, ValueType_Code, Variable_Value);
        }
        /// <summary>
        /// The forwarded call is the only step; this wrapper does nothing separately with the
        /// raft's items or variables.
        /// </summary>
        public static void Rafts_DeleteRaft(int? Raft_Id)
        {
            Context.Default.Rafts_DeleteRaft(Raft_Id);
        }
        public static Task Rafts_DeleteRaftAsync(int? Raft_Id)
        {
            return Context.Default.Rafts_DeleteRaftAsync(Raft_Id);
        }
        /// <summary>
        /// PurgeHistory_Indicator has no default, so each call states it. The item is identified by
        /// raft id, type code and name, not by RaftItem_Id.
        /// </summary>
        public static void Rafts_DeleteRaftItem(int? Raft_Id, int? RaftItemType_Code, string RaftItem_Name, YNIndicator? PurgeHistory_Indicator)
        {
            Context.Default.Rafts_DeleteRaftItem(Raft_Id, RaftItemType_Code, RaftItem_Name, PurgeHistory_Indicator);
        }
        public static Task Rafts_DeleteRaftItemAsync(int? Raft_Id, int? RaftItemType_Code, string RaftItem_Name, YNIndicator? PurgeHistory_Indicator)
        {
            return Context.Default.Rafts_DeleteRaftItemAsync(Raft_Id, RaftItemType_Code, RaftItem_Name, PurgeHistory_Indicator);
        }
        /// <summary>
        /// Unlike Rafts_DeleteRaftItem, this identifies the item by RaftItem_Id plus a version
        /// number.
        /// </summary>
        public static void Rafts_DeleteRaftItemVersion(int? RaftItem_Id, int? RaftItemVersion_Number)
        {
            Context.Default.Rafts_DeleteRaftItemVersion(RaftItem_Id, RaftItemVersion_Number);
        }
        public static Task Rafts_DeleteRaftItemVersionAsync(int? RaftItem_Id, int? RaftItemVersion_Number)
        {
            return Context.Default.Rafts_DeleteRaftItemVersionAsync(RaftItem_Id, RaftItemVersion_Number);
        }
        public static IList<Tables.DiscoveredRaftItems_Extended> Rafts_GetDiscoveredItems()
        {
            return Context.Default.Rafts_GetDiscoveredItems().ToList();
        }
        public static Task<IList<Tables.DiscoveredRaftItems_Extended>> Rafts_GetDiscoveredItemsAsync()
        {
            return Context.Default.Rafts_GetDiscoveredItemsAsync();
        }
        public static Tables.Rafts Rafts_GetRaft(int? Raft_Id)
        {
            return Context.Default.Rafts_GetRaft(Raft_Id);
        }
        public static Task<Tables.Rafts> Rafts_GetRaftAsync(int? Raft_Id)
        {
            return Context.Default.Rafts_GetRaftAsync(Raft_Id);
        }
        /// <summary>
        /// The three filters default to null. IncludeContents_Indicator is forwarded as given, so
        /// omitting it sends null rather than an explicit Y or N. Results are copied with ToList.
        /// </summary>
        public static IList<Tables.RaftItems_Extended> Rafts_GetRaftItems(int? Raft_Id, int? RaftItemType_Code = null, string RaftItem_Name = null, YNIndicator? IncludeContents_Indicator = null)
        {
            return Context.Default.Rafts_GetRaftItems(Raft_Id, RaftItemType_Code, RaftItem_Name, IncludeContents_Indicator).ToList();
        }
        public static Task<IList<Tables.RaftItems_Extended>> Rafts_GetRaftItemsAsync(int? Raft_Id, int? RaftItemType_Code = null, string RaftItem_Name = null, YNIndicator? IncludeContents_Indicator = null)
        {
            return Context.Default.Rafts_GetRaftItemsAsync(Raft_Id, RaftItemType_Code, RaftItem_Name, IncludeContents_Indicator);
        }
        public static IList<Tables.RaftItemVersions> Rafts_GetRaftItemVersions(int? RaftItem_Id)
        {
            return Context.Default.Rafts_GetRaftItemVersions(RaftItem_Id).ToList();
        }
        public static Task<IList<Tables.RaftItemVersions>> Rafts_GetRaftItemVersionsAsync(int? RaftItem_Id)
        {
            return Context.Default.Rafts_GetRaftItemVersionsAsync(RaftItem_Id);
        }
        public static IList<Tables.Rafts> Rafts_GetRafts()
        {
            return Context.Default.Rafts_GetRafts().ToList();
        }
        public static Task<IList<Tables.Rafts>> Rafts_GetRaftsAsync()
        {
            return Context.Default.Rafts_GetRaftsAsync();
        }
        public static IList<Tables.RaftVariables> Rafts_GetRaftVariables(int? Raft_Id)
        {
            return Context.Default.Rafts_GetRaftVariables(Raft_Id).ToList();
        }
        public static Task<IList<Tables.RaftVariables>> Rafts_GetRaftVariablesAsync(int? Raft_Id)
        {
            return Context.Default.Rafts_GetRaftVariablesAsync(Raft_Id);
        }
        /// <summary>
        /// The table-valued input is an IEnumerable and is neither enumerated nor copied here.
        /// Enumeration happens wherever Context.Default reads it.
        /// </summary>
        public static void Rafts_RecordDiscoveredItems(IEnumerable<TableTypes.DiscoveredRaftItemEntry> DiscoveredRaftItemEntry_Table)
        {
            Context.Default.Rafts_RecordDiscoveredItems(DiscoveredRaftItemEntry_Table);
        }
        public static Task Rafts_RecordDiscoveredItemsAsync(IEnumerable<TableTypes.DiscoveredRaftItemEntry> DiscoveredRaftItemEntry_Table)
        {
            return Context.Default.Rafts_RecordDiscoveredItemsAsync(DiscoveredRaftItemEntry_Table);
        }
        /// <summary>
        /// Renames a raft item
        /// </summary>
        public static void Rafts_RenameRaftItem(int? RaftItem_Id, string RaftItem_Name)
        {
            // The new name is forwarded without any empty or duplicate check in this wrapper.
            Context.Default.Rafts_RenameRaftItem(RaftItem_Id, RaftItem_Name);
        }
        /// <summary>
        /// Renames a raft item
        /// </summary>
        public static Task Rafts_RenameRaftItemAsync(int? RaftItem_Id, string RaftItem_Name)
        {
            return Context.Default.Rafts_RenameRaftItemAsync(RaftItem_Id, RaftItem_Name);
        }
        /// <summary>
        /// SecureResource_Id is last and optional. Configuration_Xml and Credential_Name are
        /// forwarded as plain strings, and no XML parsing happens here.
        /// </summary>
        public static int? SecureResources_CreateOrUpdateSecureResource(string SecureResource_Name, string SecureResource_Description, string Configuration_Xml, string Credential_Name, int? SecureResource_Id = null)
        {
            return Context.Default.SecureResources_CreateOrUpdateSecureResource(SecureResource_Name, SecureResource_Description, Configuration_Xml, Credential_Name, SecureResource_Id);
        }
        /// <summary>
        /// Takes the same arguments and default as the synchronous form. The int? task is returned
        /// unawaited.
        /// </summary>
        public static Task<int?> SecureResources_CreateOrUpdateSecureResourceAsync(string SecureResource_Name, string SecureResource_Description, string Configuration_Xml, string Credential_Name, int? SecureResource_Id = null)
        {
            return Context.Default.SecureResources_CreateOrUpdateSecureResourceAsync(SecureResource_Name, SecureResource_Description, Configuration_Xml, Credential_Name, SecureResource_Id);
        }
        public static void SecureResources_DeleteSecureResource(int? SecureResource_Id)
        {
            Context.Default.SecureResources_DeleteSecureResource(SecureResource_Id);
        }
        public static Task SecureResources_DeleteSecureResourceAsync(int? SecureResource_Id)
        {
            return Context.Default.SecureResources_DeleteSecureResourceAsync(SecureResource_Id);
        }
        /// <summary>
        /// Returns a single row directly, with no ToList.
        /// </summary>
        public static Tables.SecureResources SecureResources_GetSecureResource(int? SecureResource_Id)
        {
            return Context.Default.SecureResources_GetSecureResource(SecureResource_Id);
        }
        public static Task<Tables.SecureResources> SecureResources_GetSecureResourceAsync(int? SecureResource_Id)
        {
            return Context.Default.SecureResources_GetSecureResourceAsync(SecureResource_Id);
        }
        public static IList<Tables.SecureResources> SecureResources_GetSecureResources()
        {
            return Context.Default.SecureResources_GetSecureResources().ToList();
        }
        public static Task<IList<Tables.SecureResources>> SecureResources_GetSecureResourcesAsync()
        {
            return Context.Default.SecureResources_GetSecureResourcesAsync();
        }
        /// <summary>
        /// Privilege_Id is the first argument and has no default, unlike the create-or-update
        /// methods, where the id comes last and defaults to null. Four int? and three string
        /// arguments are interleaved, so the call's order must match the declaration exactly.
        /// </summary>
        public static int? Security_AddPrivilege(int? Privilege_Id, int? UserDirectory_Id, string Principal_Name, string PrincipalType_Code, int? Role_Id, int? Environment_Id, string PrivilegeType_Code)
        {
            return Context.Default.Security_AddPrivilege(Privilege_Id, UserDirectory_Id, Principal_Name, PrincipalType_Code, Role_Id, Environment_Id, PrivilegeType_Code);
        }
        /// <summary>
        /// Takes the same seven arguments in the same order. The task is returned without await.
        /// </summary>
        public static Task<int?> Security_AddPrivilegeAsync(int? Privilege_Id, int? UserDirectory_Id, string Principal_Name, string PrincipalType_Code, int? Role_Id, int? Environment_Id, string PrivilegeType_Code)
        {
            return Context.Default.Security_AddPrivilegeAsync(Privilege_Id, UserDirectory_Id, Principal_Name, PrincipalType_Code, Role_Id, Environment_Id, PrivilegeType_Code);
        }
        /// <summary>
        /// Role_Id comes first and is required, though it may be null. Tasks_Csv is a single string
        /// forwarded unparsed, and the int? result is returned unchanged.
        /// </summary>
        public static int? Security_CreateOrUpdateRole(int? Role_Id, string Role_Name, string Role_Description, string Tasks_Csv)
        {
            return Context.Default.Security_CreateOrUpdateRole(Role_Id, Role_Name, Role_Description, Tasks_Csv);
        }
    }
}

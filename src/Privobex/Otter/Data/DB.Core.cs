/*
 * Builds the argument arrays for a set of named database operations on executions, jobs, log
 * messages, rafts, secure resources and security roles. Each static method of the nested
 * ArgFactory class turns its C# arguments into an array of GenericDbParameter objects. There is
 * one entry per argument, in the order the arguments are declared, and each entry is named after
 * its argument with an @ prefix and given a DbType and a direction. The methods share no state, so
 * they can be called in any order, and an operation with no arguments gets an empty array. Some id
 * arguments are marked InputOutput, so a value written back to that entry can be read from the
 * returned array afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Privobex.Data;

namespace Privobex.Otter.Data
{
    public static partial class DB
    {
        public sealed partial class Context : OtterDatabaseContext
        {
            private static partial class ArgFactory
            {
                /// <summary>
                /// Only Server_Id has to be passed. A call with just that argument still yields
                /// five entries, with Execution_Count and the three code strings set to null. The
                /// three codes are typed fixed-length ANSI text and the count and id are Int32.
                /// </summary>
                public static GenericDbParameter[] Executions_GetExecutionsForServer(int? Server_Id, int? Execution_Count = null, string ExecutionRunState_Code = null, string ExecutionStatus_Code = null, string ExecutionType_Code = null)
                {
                    // Every entry in this class gets the same -1 size whatever its DbType, and
                    // every entry here is Input.
                    return new []
                    {
                        new GenericDbParameter("@Server_Id", DbType.Int32, -1, ParameterDirection.Input, Server_Id),
                        new GenericDbParameter("@Execution_Count", DbType.Int32, -1, ParameterDirection.Input, Execution_Count),
                        new GenericDbParameter("@ExecutionRunState_Code", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, ExecutionRunState_Code),
                        new GenericDbParameter("@ExecutionStatus_Code", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, ExecutionStatus_Code),
                        new GenericDbParameter("@ExecutionType_Code", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, ExecutionType_Code)
                    };
                }
                /// <summary>
                /// The node id is optional, but the entry is always created. A call with no
                /// argument returns a one-entry array whose value is null, not an empty array.
                /// </summary>
                public static GenericDbParameter[] Executions_GetExecutionsToExecuteOrCancel(int? ClusterNode_Id = null)
                {
                    return new []
                    {
                        new GenericDbParameter("@ClusterNode_Id", DbType.Int32, -1, ParameterDirection.Input, ClusterNode_Id)
                    };
                }
                /// <summary>
                /// The YNIndicator? goes into the parameter as the boxed enum value, or as null
                /// when the nullable is empty, not as a string. Its DbType is still fixed-length
                /// ANSI text, so the enum is turned into text wherever the parameter is consumed,
                /// not here.
                /// </summary>
                public static GenericDbParameter[] Executions_GetLogEntries(int? Execution_Id, int? Scope_Sequence, int? Minimum_Scope_HighestLogEntry_Level, YNIndicator? IncludeDebug_Indicator)
                {
                    return new []
                    {
                        new GenericDbParameter("@Execution_Id", DbType.Int32, -1, ParameterDirection.Input, Execution_Id),
                        new GenericDbParameter("@Scope_Sequence", DbType.Int32, -1, ParameterDirection.Input, Scope_Sequence),
                        new GenericDbParameter("@Minimum_Scope_HighestLogEntry_Level", DbType.Int32, -1, ParameterDirection.Input, Minimum_Scope_HighestLogEntry_Level),
                        new GenericDbParameter("@IncludeDebug_Indicator", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, IncludeDebug_Indicator)
                    };
                }
                /// <summary>
                /// This has the same shape as Executions_GetLogEntries, but a minimum log-entry
                /// sequence takes the place of the scope sequence and the level filter. The debug
                /// flag is again a boxed YNIndicator.
                /// </summary>
                public static GenericDbParameter[] Executions_GetPartialExecutionLog(int? Execution_Id, int? Minimum_LogEntry_Sequence, YNIndicator? IncludeDebug_Indicator)
                {
                    return new []
                    {
                        new GenericDbParameter("@Execution_Id", DbType.Int32, -1, ParameterDirection.Input, Execution_Id),
                        new GenericDbParameter("@Minimum_LogEntry_Sequence", DbType.Int32, -1, ParameterDirection.Input, Minimum_LogEntry_Sequence),
                        new GenericDbParameter("@IncludeDebug_Indicator", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, IncludeDebug_Indicator)
                    };
                }
                /// <summary>
                /// This takes no inputs and returns a new zero-length array on each call rather
                /// than null, so a caller can count or iterate the result without a null check.
                /// </summary>
                public static GenericDbParameter[] Executions_ServiceStartCleanup()
                {
                    return new GenericDbParameter[0];
                }
                /// <summary>
                /// Both ids are required positional arguments, but as int? either can still be
                /// null, and nothing here rejects a null value.
                /// </summary>
                public static GenericDbParameter[] Executions_SetLatestOnServerRole(int? ServerRole_Id, int? LatestRemediation_Execution_Id)
                {
                    return new []
                    {
                        new GenericDbParameter("@ServerRole_Id", DbType.Int32, -1, ParameterDirection.Input, ServerRole_Id),
                        new GenericDbParameter("@LatestRemediation_Execution_Id", DbType.Int32, -1, ParameterDirection.Input, LatestRemediation_Execution_Id)
                    };
                }
                /// <summary>
                /// The server ids arrive as one variable-length ANSI string that is neither split
                /// nor checked. A value such as "3,7" reaches the parameter unchanged. Either
                /// execution id may be left null, and all three entries are created regardless.
                /// </summary>
                public static GenericDbParameter[] Executions_SetLatestOnServers(string ServerId_Csv, int? LatestCollection_Execution_Id = null, int? LatestRemediation_Execution_Id = null)
                {
                    return new []
                    {
                        new GenericDbParameter("@ServerId_Csv", DbType.AnsiString, -1, ParameterDirection.Input, ServerId_Csv),
                        new GenericDbParameter("@LatestCollection_Execution_Id", DbType.Int32, -1, ParameterDirection.Input, LatestCollection_Execution_Id),
                        new GenericDbParameter("@LatestRemediation_Execution_Id", DbType.Int32, -1, ParameterDirection.Input, LatestRemediation_Execution_Id)
                    };
                }
                /// <summary>
                /// LastRun_Date is typed DbType.DateTime, and the DateTime? is passed as given with
                /// no kind or time-zone conversion here. When it is omitted, the entry's value is
                /// null.
                /// </summary>
                public static GenericDbParameter[] Executions_UpdateJobState(int? Job_Id, string JobState_Code, DateTime? LastRun_Date = null)
                {
                    return new []
                    {
                        new GenericDbParameter("@Job_Id", DbType.Int32, -1, ParameterDirection.Input, Job_Id),
                        new GenericDbParameter("@JobState_Code", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, JobState_Code),
                        new GenericDbParameter("@LastRun_Date", DbType.DateTime, -1, ParameterDirection.Input, LastRun_Date)
                    };
                }
                public static GenericDbParameter[] HandleError()
                {
                    return new GenericDbParameter[0];
                }
                /// <summary>
                /// Like the other parameterless factories, this returns a fresh empty array.
                /// </summary>
                public static GenericDbParameter[] Infrastructure_GetInfrastructure()
                {
                    return new GenericDbParameter[0];
                }
                /// <summary>
                /// This builds six entries, and only the last, Execution_Id at index 5, is
                /// InputOutput. A caller that wants the id produced by the operation reads that
                /// element after execution. Job_Configuration is typed DbType.Xml while the names
                /// are Unicode strings, and a null configuration is passed through as null.
                /// </summary>
                public static GenericDbParameter[] Jobs_CreateNonRecurringJob(string Job_Name, string Job_Configuration = null, string TriggeredByTemplate_Name = null, DateTime? Start_Date = null, string CreatedBy_User_Name = null, int? Execution_Id = null)
                {
                    return new []
                    {
                        new GenericDbParameter("@Job_Name", DbType.String, -1, ParameterDirection.Input, Job_Name),
                        new GenericDbParameter("@Job_Configuration", DbType.Xml, -1, ParameterDirection.Input, Job_Configuration),
                        new GenericDbParameter("@TriggeredByTemplate_Name", DbType.String, -1, ParameterDirection.Input, TriggeredByTemplate_Name),
                        new GenericDbParameter("@Start_Date", DbType.DateTime, -1, ParameterDirection.Input, Start_Date),
                        new GenericDbParameter("@CreatedBy_User_Name", DbType.String, -1, ParameterDirection.Input, CreatedBy_User_Name),
                        new GenericDbParameter("@Execution_Id", DbType.Int32, -1, ParameterDirection.InputOutput, Execution_Id)
                    };
                }
                /// <summary>
                /// Job_Id is last (index 2) and InputOutput. Omitting it sends null in, but the
                /// entry is still there for a returned id.
                /// </summary>
                public static GenericDbParameter[] Jobs_CreateRecurringJob(string Job_Name, string Job_Configuration, int? Job_Id = null)
                {
                    return new []
                    {
                        new GenericDbParameter("@Job_Name", DbType.String, -1, ParameterDirection.Input, Job_Name),
                        new GenericDbParameter("@Job_Configuration", DbType.Xml, -1, ParameterDirection.Input, Job_Configuration),
                        new GenericDbParameter("@Job_Id", DbType.Int32, -1, ParameterDirection.InputOutput, Job_Id)
                    };
                }
                /// <summary>
                /// Deleting a job and fetching a job (Jobs_GetJob) build arrays of the same shape:
                /// a single Input entry holding Job_Id.
                /// </summary>
                public static GenericDbParameter[] Jobs_DeleteJob(int? Job_Id)
                {
                    return new []
                    {
                        new GenericDbParameter("@Job_Id", DbType.Int32, -1, ParameterDirection.Input, Job_Id)
                    };
                }
                public static GenericDbParameter[] Jobs_GetJob(int? Job_Id)
                {
                    return new []
                    {
                        new GenericDbParameter("@Job_Id", DbType.Int32, -1, ParameterDirection.Input, Job_Id)
                    };
                }
                /// <summary>
                /// All three filters are optional, so a call with no arguments yields three
                /// null-valued entries rather than an empty array. Jobs_GetJobHistoryForTemplates,
                /// by contrast, has no entries at all.
                /// </summary>
                public static GenericDbParameter[] Jobs_GetJobHistory(int? Execution_Count = null, int? Server_Id = null, string ExecutionStatus_Code = null)
                {
                    return new []
                    {
                        new GenericDbParameter("@Execution_Count", DbType.Int32, -1, ParameterDirection.Input, Execution_Count),
                        new GenericDbParameter("@Server_Id", DbType.Int32, -1, ParameterDirection.Input, Server_Id),
                        new GenericDbParameter("@ExecutionStatus_Code", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, ExecutionStatus_Code)
                    };
                }
                /// <summary>
                /// This takes the same three optional filters as Jobs_GetJobHistory, preceded by a
                /// required environment-id list sent as one variable-length ANSI string. The list
                /// is forwarded untouched, so an empty string and null stay distinct values.
                /// </summary>
                public static GenericDbParameter[] Jobs_GetJobHistoryForEnvironments(string EnvironmentId_Csv, int? Execution_Count = null, int? Server_Id = null, string ExecutionStatus_Code = null)
                {
                    return new []
                    {
                        new GenericDbParameter("@EnvironmentId_Csv", DbType.AnsiString, -1, ParameterDirection.Input, EnvironmentId_Csv),
                        new GenericDbParameter("@Execution_Count", DbType.Int32, -1, ParameterDirection.Input, Execution_Count),
                        new GenericDbParameter("@Server_Id", DbType.Int32, -1, ParameterDirection.Input, Server_Id),
                        new GenericDbParameter("@ExecutionStatus_Code", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, ExecutionStatus_Code)
                    };
                }
                /// <summary>
                /// Unlike the other job-history factories, this one has no filter arguments, so the
                /// result is empty.
                /// </summary>
                public static GenericDbParameter[] Jobs_GetJobHistoryForTemplates()
                {
                    return new GenericDbParameter[0];
                }
                /// <summary>
                /// This sends both a single state code (fixed-length ANSI) and a list of codes
                /// (variable-length ANSI). It does not choose between them, so which one applies
                /// when both are set is not decided here.
                /// </summary>
                public static GenericDbParameter[] Jobs_GetJobs(string JobState_Code = null, int? Job_Count = null, string JobState_CodesCsv = null)
                {
                    return new []
                    {
                        new GenericDbParameter("@JobState_Code", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, JobState_Code),
                        new GenericDbParameter("@Job_Count", DbType.Int32, -1, ParameterDirection.Input, Job_Count),
                        new GenericDbParameter("@JobState_CodesCsv", DbType.AnsiString, -1, ParameterDirection.Input, JobState_CodesCsv)
                    };
                }
                /// <summary>
                /// Disabled_Indicator defaults to null, which leaves the entry null rather than
                /// carrying a no value. The three required arguments are nullable too and are not
                /// checked.
                /// </summary>
                public static GenericDbParameter[] Jobs_UpdateRecurringJobConfiguration(int? Job_Id, string Job_Name, string Job_Configuration, YNIndicator? Disabled_Indicator = null)
                {
                    return new []
                    {
                        new GenericDbParameter("@Job_Id", DbType.Int32, -1, ParameterDirection.Input, Job_Id),
                        new GenericDbParameter("@Job_Name", DbType.String, -1, ParameterDirection.Input, Job_Name),
                        new GenericDbParameter("@Job_Configuration", DbType.Xml, -1, ParameterDirection.Input, Job_Configuration),
                        new GenericDbParameter("@Disabled_Indicator", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, Disabled_Indicator)
                    };
                }
                /// <summary>
                /// With only Message_Text supplied, the result still has eight entries, seven of
                /// them null. Message_Text and Category_Name are typed non-Unicode, unlike the
                /// Unicode job and role names elsewhere in this class, and Details_Bytes is typed
                /// DbType.Binary.
                /// </summary>
                public static GenericDbParameter[] LogMessages_AddMessage(string Message_Text, int? Message_Level = null, string Category_Name = null, byte[] Details_Bytes = null, YNIndicator? ShowNotification_Indicator = null, int? Job_Id = null, int? Server_Id = null, int? Environment_Id = null)
                {
                    return new []
                    {
                        new GenericDbParameter("@Message_Text", DbType.AnsiString, -1, ParameterDirection.Input, Message_Text),
                        new GenericDbParameter("@Message_Level", DbType.Int32, -1, ParameterDirection.Input, Message_Level),
                        new GenericDbParameter("@Category_Name", DbType.AnsiString, -1, ParameterDirection.Input, Category_Name),
                        new GenericDbParameter("@Details_Bytes", DbType.Binary, -1, ParameterDirection.Input, Details_Bytes),
                        new GenericDbParameter("@ShowNotification_Indicator", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, ShowNotification_Indicator),
                        new GenericDbParameter("@Job_Id", DbType.Int32, -1, ParameterDirection.Input, Job_Id),
                        new GenericDbParameter("@Server_Id", DbType.Int32, -1, ParameterDirection.Input, Server_Id),
                        new GenericDbParameter("@Environment_Id", DbType.Int32, -1, ParameterDirection.Input, Environment_Id)
                    };
                }
                /// <summary>
                /// LogMessage_Id is optional here but required in LogMessages_GetMessage. Calling
                /// this with no argument sends a single entry whose id is null.
                /// </summary>
                public static GenericDbParameter[] LogMessages_DeleteMessages(int? LogMessage_Id = null)
                {
                    return new []
                    {
                        new GenericDbParameter("@LogMessage_Id", DbType.Int32, -1, ParameterDirection.Input, LogMessage_Id)
                    };
                }
                /// <summary>
                /// There are no arguments, so the array is empty, like LogMessages_GetCategories'
                /// siblings Rafts_GetRafts and SecureResources_GetSecureResources.
                /// </summary>
                public static GenericDbParameter[] LogMessages_GetCategories()
                {
                    return new GenericDbParameter[0];
                }
                /// <summary>
                /// The same single Int32 entry as LogMessages_DeleteMessages, except that the id
                /// must be passed here.
                /// </summary>
                public static GenericDbParameter[] LogMessages_GetMessage(int? LogMessage_Id)
                {
                    return new []
                    {
                        new GenericDbParameter("@LogMessage_Id", DbType.Int32, -1, ParameterDirection.Input, LogMessage_Id)
                    };
                }
                /// <summary>
                /// Row_Count is the only required argument. The five filters match the level,
                /// category, job, server and environment that LogMessages_AddMessage takes, and
                /// they default to null.
                /// </summary>
                public static GenericDbParameter[] LogMessages_GetMessages(int? Row_Count, int? Message_Level = null, string Category_Name = null, int? Job_Id = null, int? Server_Id = null, int? Environment_Id = null)
                {
                    return new []
                    {
                        new GenericDbParameter("@Row_Count", DbType.Int32, -1, ParameterDirection.Input, Row_Count),
                        new GenericDbParameter("@Message_Level", DbType.Int32, -1, ParameterDirection.Input, Message_Level),
                        new GenericDbParameter("@Category_Name", DbType.AnsiString, -1, ParameterDirection.Input, Category_Name),
                        new GenericDbParameter("@Job_Id", DbType.Int32, -1, ParameterDirection.Input, Job_Id),
                        new GenericDbParameter("@Server_Id", DbType.Int32, -1, ParameterDirection.Input, Server_Id),
                        new GenericDbParameter("@Environment_Id", DbType.Int32, -1, ParameterDirection.Input, Environment_Id)
                    };
                }
                /// <summary>
                /// Raft_Id is both optional and InputOutput. Leaving it null sends no id in, and
                /// the entry at index 4 is where a returned id is read. Raft_Configuration is
                /// DbType.Xml and the restriction flag is a boxed YNIndicator.
                /// </summary>
                public static GenericDbParameter[] Rafts_CreateOrUpdateRaft(string Raft_Name, int? Environment_Id, string Raft_Configuration, YNIndicator? RestrictToPipelineRafts_Indicator, int? Raft_Id = null)
                {
                    return new []
                    {
                        new GenericDbParameter("@Raft_Name", DbType.String, -1, ParameterDirection.Input, Raft_Name),
                        new GenericDbParameter("@Environment_Id", DbType.Int32, -1, ParameterDirection.Input, Environment_Id),
                        new GenericDbParameter("@Raft_Configuration", DbType.Xml, -1, ParameterDirection.Input, Raft_Configuration),
                        new GenericDbParameter("@RestrictToPipelineRafts_Indicator", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, RestrictToPipelineRafts_Indicator),
                        new GenericDbParameter("@Raft_Id", DbType.Int32, -1, ParameterDirection.InputOutput, Raft_Id)
                    };
                }
                /// <summary>
                /// This builds seven entries, with RaftItem_Id last (index 6) and InputOutput. The
                /// item type code is sent as Int32, RaftItem_Name as non-Unicode text,
                /// ModifiedBy_User_Name as Unicode text and Content_Bytes as DbType.Binary.
                /// </summary>
                public static GenericDbParameter[] Rafts_CreateOrUpdateRaftItem(int? Raft_Id, int? RaftItemType_Code, string RaftItem_Name, DateTime? ModifiedOn_Date, string ModifiedBy_User_Name, byte[] Content_Bytes, int? RaftItem_Id = null)
                {
                    return new []
                    {
                        new GenericDbParameter("@Raft_Id", DbType.Int32, -1, ParameterDirection.Input, Raft_Id),
                        new GenericDbParameter("@RaftItemType_Code", DbType.Int32, -1, ParameterDirection.Input, RaftItemType_Code),
                        new GenericDbParameter("@RaftItem_Name", DbType.AnsiString, -1, ParameterDirection.Input, RaftItem_Name),
                        new GenericDbParameter("@ModifiedOn_Date", DbType.DateTime, -1, ParameterDirection.Input, ModifiedOn_Date),
                        new GenericDbParameter("@ModifiedBy_User_Name", DbType.String, -1, ParameterDirection.Input, ModifiedBy_User_Name),
                        new GenericDbParameter("@Content_Bytes", DbType.Binary, -1, ParameterDirection.Input, Content_Bytes),
                        new GenericDbParameter("@RaftItem_Id", DbType.Int32, -1, ParameterDirection.InputOutput, RaftItem_Id)
                    };
                }
                /// <summary>
                /// Variable_Value is Unicode, Variable_Name is non-Unicode and ValueType_Code is
                /// fixed-length ANSI. All four arguments are required, and none of them is
                /// InputOutput.
                /// </summary>
                public static GenericDbParameter[] Rafts_CreateOrUpdateRaftVariable(int? Raft_Id, string Variable_Name, string ValueType_Code, string Variable_Value)
                {
                    return new []
                    {
                        new GenericDbParameter("@Raft_Id", DbType.Int32, -1, ParameterDirection.Input, Raft_Id),
                        new GenericDbParameter("@Variable_Name", DbType.AnsiString, -1, ParameterDirection.Input, Variable_Name),
                        new GenericDbParameter("@ValueType_Code", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, ValueType_Code),
                        new GenericDbParameter("@Variable_Value", DbType.String, -1, ParameterDirection.Input, Variable_Value)
                    };
                }
                /// <summary>
                /// Raft_Id alone identifies the raft. Rafts_GetRaft and Rafts_GetRaftVariables
                /// build the same one-entry shape.
                /// </summary>
                public static GenericDbParameter[] Rafts_DeleteRaft(int? Raft_Id)
                {
                    return new []
                    {
                        new GenericDbParameter("@Raft_Id", DbType.Int32, -1, ParameterDirection.Input, Raft_Id)
                    };
                }
                /// <summary>
                /// This identifies the item by raft, type code and name rather than by RaftItem_Id,
                /// and adds a YNIndicator for purging history. Rafts_DeleteRaftItemVersion, by
                /// contrast, works from the item id and a version number.
                /// </summary>
                public static GenericDbParameter[] Rafts_DeleteRaftItem(int? Raft_Id, int? RaftItemType_Code, string RaftItem_Name, YNIndicator? PurgeHistory_Indicator)
                {
                    return new []
                    {
                        new GenericDbParameter("@Raft_Id", DbType.Int32, -1, ParameterDirection.Input, Raft_Id),
                        new GenericDbParameter("@RaftItemType_Code", DbType.Int32, -1, ParameterDirection.Input, RaftItemType_Code),
                        new GenericDbParameter("@RaftItem_Name", DbType.AnsiString, -1, ParameterDirection.Input, RaftItem_Name),
                        new GenericDbParameter("@PurgeHistory_Indicator", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, PurgeHistory_Indicator)
                    };
                }
                /// <summary>
                /// This targets one version by item id and version number, both Int32. Nothing here
                /// checks that the number is positive or that the id is set.
                /// </summary>
                public static GenericDbParameter[] Rafts_DeleteRaftItemVersion(int? RaftItem_Id, int? RaftItemVersion_Number)
                {
                    return new []
                    {
                        new GenericDbParameter("@RaftItem_Id", DbType.Int32, -1, ParameterDirection.Input, RaftItem_Id),
                        new GenericDbParameter("@RaftItemVersion_Number", DbType.Int32, -1, ParameterDirection.Input, RaftItemVersion_Number)
                    };
                }
                public static GenericDbParameter[] Rafts_GetDiscoveredItems()
                {
                    return new GenericDbParameter[0];
                }
                public static GenericDbParameter[] Rafts_GetRaft(int? Raft_Id)
                {
                    return new []
                    {
                        new GenericDbParameter("@Raft_Id", DbType.Int32, -1, ParameterDirection.Input, Raft_Id)
                    };
                }
                /// <summary>
                /// Only Raft_Id is required. With just that argument the call still sends four
                /// entries, three of them null, including IncludeContents_Indicator.
                /// </summary>
                public static GenericDbParameter[] Rafts_GetRaftItems(int? Raft_Id, int? RaftItemType_Code = null, string RaftItem_Name = null, YNIndicator? IncludeContents_Indicator = null)
                {
                    return new []
                    {
                        new GenericDbParameter("@Raft_Id", DbType.Int32, -1, ParameterDirection.Input, Raft_Id),
                        new GenericDbParameter("@RaftItemType_Code", DbType.Int32, -1, ParameterDirection.Input, RaftItemType_Code),
                        new GenericDbParameter("@RaftItem_Name", DbType.AnsiString, -1, ParameterDirection.Input, RaftItem_Name),
                        new GenericDbParameter("@IncludeContents_Indicator", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, IncludeContents_Indicator)
                    };
                }
                /// <summary>
                /// This is keyed by RaftItem_Id rather than by raft and name, the same key
                /// Rafts_DeleteRaftItemVersion uses.
                /// </summary>
                public static GenericDbParameter[] Rafts_GetRaftItemVersions(int? RaftItem_Id)
                {
                    return new []
                    {
                        new GenericDbParameter("@RaftItem_Id", DbType.Int32, -1, ParameterDirection.Input, RaftItem_Id)
                    };
                }
                public static GenericDbParameter[] Rafts_GetRafts()
                {
                    return new GenericDbParameter[0];
                }
                public static GenericDbParameter[] Rafts_GetRaftVariables(int? Raft_Id)
                {
                    return new []
                    {
                        new GenericDbParameter("@Raft_Id", DbType.Int32, -1, ParameterDirection.Input, Raft_Id)
                    };
                }
                /// <summary>
                /// This is the only factory that uses the two-argument GenericDbParameter
                /// constructor, so no DbType, size or direction is given. The cast makes the call
                /// bind to the constructor taking a non-generic IEnumerable. The sequence is not
                /// enumerated here, so a lazily built sequence is not evaluated by this method, and
                /// a null sequence passes through the cast as null.
                /// </summary>
                public static GenericDbParameter[] Rafts_RecordDiscoveredItems(IEnumerable<TableTypes.DiscoveredRaftItemEntry> DiscoveredRaftItemEntry_Table)
                {
                    return new []
                    {
                        new GenericDbParameter("@DiscoveredRaftItemEntry_Table", (System.Collections.IEnumerable)DiscoveredRaftItemEntry_Table)
                    };
                }
                /// <summary>
                /// This renames by id, and the new name is sent as non-Unicode text, as
                /// RaftItem_Name is in every other raft-item factory in this class.
                /// </summary>
                public static GenericDbParameter[] Rafts_RenameRaftItem(int? RaftItem_Id, string RaftItem_Name)
                {
                    return new []
                    {
                        new GenericDbParameter("@RaftItem_Id", DbType.Int32, -1, ParameterDirection.Input, RaftItem_Id),
                        new GenericDbParameter("@RaftItem_Name", DbType.AnsiString, -1, ParameterDirection.Input, RaftItem_Name)
                    };
                }
                /// <summary>
                /// SecureResource_Id is last (index 4) and InputOutput. The resource name and
                /// credential name are non-Unicode while the description is Unicode, and
                /// Configuration_Xml is typed DbType.Xml.
                /// </summary>
                public static GenericDbParameter[] SecureResources_CreateOrUpdateSecureResource(string SecureResource_Name, string SecureResource_Description, string Configuration_Xml, string Credential_Name, int? SecureResource_Id = null)
                {
                    return new []
                    {
                        new GenericDbParameter("@SecureResource_Name", DbType.AnsiString, -1, ParameterDirection.Input, SecureResource_Name),
                        new GenericDbParameter("@SecureResource_Description", DbType.String, -1, ParameterDirection.Input, SecureResource_Description),
                        new GenericDbParameter("@Configuration_Xml", DbType.Xml, -1, ParameterDirection.Input, Configuration_Xml),
                        new GenericDbParameter("@Credential_Name", DbType.AnsiString, -1, ParameterDirection.Input, Credential_Name),
                        new GenericDbParameter("@SecureResource_Id", DbType.Int32, -1, ParameterDirection.InputOutput, SecureResource_Id)
                    };
                }
                /// <summary>
                /// Deleting and fetching a secure resource build the same single-entry shape, keyed
                /// by SecureResource_Id.
                /// </summary>
                public static GenericDbParameter[] SecureResources_DeleteSecureResource(int? SecureResource_Id)
                {
                    return new []
                    {
                        new GenericDbParameter("@SecureResource_Id", DbType.Int32, -1, ParameterDirection.Input, SecureResource_Id)
                    };
                }
                public static GenericDbParameter[] SecureResources_GetSecureResource(int? SecureResource_Id)
                {
                    return new []
                    {
                        new GenericDbParameter("@SecureResource_Id", DbType.Int32, -1, ParameterDirection.Input, SecureResource_Id)
                    };
                }
                public static GenericDbParameter[] SecureResources_GetSecureResources()
                {
                    return new GenericDbParameter[0];
                }
                /// <summary>
                /// The other factories with an InputOutput id put it last, but this one places
                /// Privilege_Id first (index 0), so a caller reading the id back by position must
                /// use index 0. Principal_Name is Unicode and both type codes are fixed-length
                /// ANSI.
                /// </summary>
                public static GenericDbParameter[] Security_AddPrivilege(int? Privilege_Id, int? UserDirectory_Id, string Principal_Name, string PrincipalType_Code, int? Role_Id, int? Environment_Id, string PrivilegeType_Code)
                {
                    return new []
                    {
                        new GenericDbParameter("@Privilege_Id", DbType.Int32, -1, ParameterDirection.InputOutput, Privilege_Id),
                        new GenericDbParameter("@UserDirectory_Id", DbType.Int32, -1, ParameterDirection.Input, UserDirectory_Id),
                        new GenericDbParameter("@Principal_Name", DbType.String, -1, ParameterDirection.Input, Principal_Name),
                        new GenericDbParameter("@PrincipalType_Code", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, PrincipalType_Code),
                        new GenericDbParameter("@Role_Id", DbType.Int32, -1, ParameterDirection.Input, Role_Id),
                        new GenericDbParameter("@Environment_Id", DbType.Int32, -1, ParameterDirection.Input, Environment_Id),
                        new GenericDbParameter("@PrivilegeType_Code", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, PrivilegeType_Code)
                    };
                }
                /// <summary>
                /// Role_Id is also first here and InputOutput, ahead of the name and description.
                /// It is a required positional argument but may still be null. Tasks_Csv is one
                /// non-Unicode string that is not split or checked.
                /// </summary>
                public static GenericDbParameter[] Security_CreateOrUpdateRole(int? Role_Id, string Role_Name, string Role_Description, string Tasks_Csv)
                {
                    return new []
                    {
                        new GenericDbParameter("@Role_Id", DbType.Int32, -1, ParameterDirection.InputOutput, Role_Id),
                        new GenericDbParameter("@Role_Name", DbType.String, -1, ParameterDirection.Input, Role_Name),
                        new GenericDbParameter("@Role_Description", DbType.String, -1, ParameterDirection.Input, Role_Description),
                        new GenericDbParameter("@Tasks_Csv", DbType.AnsiString, -1, ParameterDirection.Input, Tasks_Csv)
                    };
                }
                /// <summary>
                /// This sends a single Input Role_Id, unlike the create-or-update call, where the
                /// same id is InputOutput.
                /// </summary>
                public static GenericDbParameter[] Security_DeleteRole(int? Role_Id)
                {
                    return new []
                    {
                        new GenericDbParameter("@Role_Id", DbType.Int32, -1, ParameterDirection.Input, Role_Id)
                    };
                }
                /// <summary>
                /// Role_Id comes last here (index 1) and is optional, whereas in
                /// Security_CreateOrUpdateRole it is first and required. Both methods mark it
                /// InputOutput, so code that reads it back must use the index that fits each
                /// method.
                /// </summary>
                public static GenericDbParameter[] Security_GetOrAddAnonymousRole(string Tasks_Csv, int? Role_Id = null)
                {
                    return new []
                    {
                        new GenericDbParameter("@Tasks_Csv", DbType.AnsiString, -1, ParameterDirection.Input, Tasks_Csv),
                        new GenericDbParameter("@Role_Id", DbType.Int32, -1, ParameterDirection.InputOutput, Role_Id)
                    };
                }
            }
        }
    }
}

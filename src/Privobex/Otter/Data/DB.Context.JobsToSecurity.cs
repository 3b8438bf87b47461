/*
 * Exposes the job, log message, raft, secure resource and security stored procedures as typed
 * methods on the database context. Every operation comes as a synchronous and an asynchronous
 * pair, and both members of a pair pass the same procedure name string and the same
 * ArgFactory-built arguments to a base helper. The helper chosen fixes the result shape:
 * ExecuteNonQuery for no result, ExecuteScalar with an output parameter index for one Int32?,
 * ExecuteRow for a single mapped row, and EnumerateTable or ExecuteTableAsync for many rows.
 * Nothing here holds state between calls, and this code enforces no call order.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Privobex.Data;
using Privobex.Otter.Data.Tables;
using static Privobex.Otter.Data.TableTypes;

namespace Privobex.Otter.Data
{
    public static partial class DB
    {
        public sealed partial class Context : OtterDatabaseContext
        {
            /// <summary>
            /// Only Job_Name has no default. Every other argument defaults to null and is forwarded
            /// unchanged, so leaving it out and passing null explicitly reach ArgFactory the same
            /// way.
            /// </summary>
            public Int32? Jobs_CreateNonRecurringJob(String Job_Name, String Job_Configuration = null, String TriggeredByTemplate_Name = null, DateTime? Start_Date = null, String CreatedBy_User_Name = null, Int32? Execution_Id = null)
            {
                // In every scalar call in this class, outputParameterIndex is the zero-based
                // position of the id argument in the ArgFactory call. Here that is Job_Name 0
                // through Execution_Id 5. If ArgFactory's parameter order changes, this index and
                // the one in the async twin must move with it.
                return base.ExecuteScalar<Int32?>("Jobs_CreateNonRecurringJob", ArgFactory.Jobs_CreateNonRecurringJob(Job_Name, Job_Configuration, TriggeredByTemplate_Name, Start_Date, CreatedBy_User_Name, Execution_Id), outputParameterIndex: 5);
            }

            public Task<Int32?> Jobs_CreateNonRecurringJobAsync(String Job_Name, String Job_Configuration = null, String TriggeredByTemplate_Name = null, DateTime? Start_Date = null, String CreatedBy_User_Name = null, Int32? Execution_Id = null)
            {
                // The task is returned directly, without async and await. Any exception thrown
                // while ArgFactory builds the arguments therefore reaches the caller at call time
                // rather than being stored in the returned task. Every async member below follows
                // the same pattern.
                return base.ExecuteScalarAsync<Int32?>("Jobs_CreateNonRecurringJob", ArgFactory.Jobs_CreateNonRecurringJob(Job_Name, Job_Configuration, TriggeredByTemplate_Name, Start_Date, CreatedBy_User_Name, Execution_Id), outputParameterIndex: 5);
            }

            /// <summary>
            /// Unlike the non-recurring variant, Job_Configuration has no default here and must be
            /// supplied. Job_Id is optional and comes last.
            /// </summary>
            public Int32? Jobs_CreateRecurringJob(String Job_Name, String Job_Configuration, Int32? Job_Id = null)
            {
                // Index 2 lines up with Job_Id: Job_Name is 0, Job_Configuration is 1 and Job_Id
                // is 2.
                return base.ExecuteScalar<Int32?>("Jobs_CreateRecurringJob", ArgFactory.Jobs_CreateRecurringJob(Job_Name, Job_Configuration, Job_Id), outputParameterIndex: 2);
            }

            public Task<Int32?> Jobs_CreateRecurringJobAsync(String Job_Name, String Job_Configuration, Int32? Job_Id = null)
            {
                return base.ExecuteScalarAsync<Int32?>("Jobs_CreateRecurringJob", ArgFactory.Jobs_CreateRecurringJob(Job_Name, Job_Configuration, Job_Id), outputParameterIndex: 2);
            }

            /// <summary>
            /// Returns nothing. The wrapper surfaces no row count or success flag, so a caller
            /// cannot tell from this method whether a job was actually removed.
            /// </summary>
            public void Jobs_DeleteJob(Int32? Job_Id)
            {
                base.ExecuteNonQuery("Jobs_DeleteJob", ArgFactory.Jobs_DeleteJob(Job_Id));
            }

            public Task Jobs_DeleteJobAsync(Int32? Job_Id)
            {
                return base.ExecuteNonQueryAsync("Jobs_DeleteJob", ArgFactory.Jobs_DeleteJob(Job_Id));
            }

            /// <summary>
            /// Maps a single result row to Jobs_Extended through ExecuteRow. The async twin uses
            /// ExecuteRowAsync with the identical procedure name and arguments.
            /// </summary>
            public Jobs_Extended Jobs_GetJob(Int32? Job_Id)
            {
                return base.ExecuteRow<Jobs_Extended>("Jobs_GetJob", ArgFactory.Jobs_GetJob(Job_Id));
            }

            public Task<Jobs_Extended> Jobs_GetJobAsync(Int32? Job_Id)
            {
                return base.ExecuteRowAsync<Jobs_Extended>("Jobs_GetJob", ArgFactory.Jobs_GetJob(Job_Id));
            }

            /// <summary>
            /// Every filter is optional and forwarded as given. The synchronous form returns
            /// IEnumerable from EnumerateTable, while the async form returns IList from
            /// ExecuteTableAsync. Code that switches between them should not assume the synchronous
            /// result is a list.
            /// </summary>
            public IEnumerable<Executions_Extended> Jobs_GetJobHistory(Int32? Execution_Count = null, Int32? Server_Id = null, String ExecutionStatus_Code = null)
            {
                return base.EnumerateTable<Executions_Extended>("Jobs_GetJobHistory", ArgFactory.Jobs_GetJobHistory(Execution_Count, Server_Id, ExecutionStatus_Code));
            }

            public Task<IList<Executions_Extended>> Jobs_GetJobHistoryAsync(Int32? Execution_Count = null, Int32? Server_Id = null, String ExecutionStatus_Code = null)
            {
                return base.ExecuteTableAsync<Executions_Extended>("Jobs_GetJobHistory", ArgFactory.Jobs_GetJobHistory(Execution_Count, Server_Id, ExecutionStatus_Code));
            }

            /// <summary>
            /// EnvironmentId_Csv is passed on as one string. Nothing here splits, trims or checks
            /// it, so its format must already match what the procedure expects.
            /// </summary>
            public IEnumerable<Executions_Extended> Jobs_GetJobHistoryForEnvironments(String EnvironmentId_Csv, Int32? Execution_Count = null, Int32? Server_Id = null, String ExecutionStatus_Code = null)
            {
                return base.EnumerateTable<Executions_Extended>("Jobs_GetJobHistoryForEnvironments", ArgFactory.Jobs_GetJobHistoryForEnvironments(EnvironmentId_Csv, Execution_Count, Server_Id, ExecutionStatus_Code));
            }

            public Task<IList<Executions_Extended>> Jobs_GetJobHistoryForEnvironmentsAsync(String EnvironmentId_Csv, Int32? Execution_Count = null, Int32? Server_Id = null, String ExecutionStatus_Code = null)
            {
                return base.ExecuteTableAsync<Executions_Extended>("Jobs_GetJobHistoryForEnvironments", ArgFactory.Jobs_GetJobHistoryForEnvironments(EnvironmentId_Csv, Execution_Count, Server_Id, ExecutionStatus_Code));
            }

            /// <summary>
            /// Takes no arguments. Unlike the other history methods, it maps rows to Jobs_Extended
            /// rather than Executions_Extended.
            /// </summary>
            public IEnumerable<Jobs_Extended> Jobs_GetJobHistoryForTemplates()
            {
                return base.EnumerateTable<Jobs_Extended>("Jobs_GetJobHistoryForTemplates", ArgFactory.Jobs_GetJobHistoryForTemplates());
            }

            public Task<IList<Jobs_Extended>> Jobs_GetJobHistoryForTemplatesAsync()
            {
                return base.ExecuteTableAsync<Jobs_Extended>("Jobs_GetJobHistoryForTemplates", ArgFactory.Jobs_GetJobHistoryForTemplates());
            }

            /// <summary>
            /// Both the single JobState_Code and JobState_CodesCsv are forwarded together. This
            /// wrapper decides no precedence between them when both are set; the procedure receives
            /// both.
            /// </summary>
            public IEnumerable<Jobs_Extended> Jobs_GetJobs(String JobState_Code = null, Int32? Job_Count = null, String JobState_CodesCsv = null)
            {
                return base.EnumerateTable<Jobs_Extended>("Jobs_GetJobs", ArgFactory.Jobs_GetJobs(JobState_Code, Job_Count, JobState_CodesCsv));
            }

            public Task<IList<Jobs_Extended>> Jobs_GetJobsAsync(String JobState_Code = null, Int32? Job_Count = null, String JobState_CodesCsv = null)
            {
                return base.ExecuteTableAsync<Jobs_Extended>("Jobs_GetJobs", ArgFactory.Jobs_GetJobs(JobState_Code, Job_Count, JobState_CodesCsv));
            }

            /// <summary>
            /// Disabled_Indicator is the only optional argument. Job_Id, Job_Name and
            /// Job_Configuration must each be passed, even if as null.
            /// </summary>
            public void Jobs_UpdateRecurringJobConfiguration(Int32? Job_Id, String Job_Name, String Job_Configuration, YNIndicator? Disabled_Indicator = null)
            {
                base.ExecuteNonQuery("Jobs_UpdateRecurringJobConfiguration", ArgFactory.Jobs_UpdateRecurringJobConfiguration(Job_Id, Job_Name, Job_Configuration, Disabled_Indicator));
            }

            public Task Jobs_UpdateRecurringJobConfigurationAsync(Int32? Job_Id, String Job_Name, String Job_Configuration, YNIndicator? Disabled_Indicator = null)
            {
                return base.ExecuteNonQueryAsync("Jobs_UpdateRecurringJobConfiguration", ArgFactory.Jobs_UpdateRecurringJobConfiguration(Job_Id, Job_Name, Job_Configuration, Disabled_Indicator));
            }

            /// <summary>
            /// Message_Text is the only required argument. The Job_Id, Server_Id and Environment_Id
            /// filters are independent nullable values, so a call may set none, one or several of
            /// them. Details_Bytes goes on as the same array reference the caller passed.
            /// </summary>
            public void LogMessages_AddMessage(String Message_Text, Int32? Message_Level = null, String Category_Name = null, Byte[] Details_Bytes = null, YNIndicator? ShowNotification_Indicator = null, Int32? Job_Id = null, Int32? Server_Id = null, Int32? Environment_Id = null)
            {
                base.ExecuteNonQuery("LogMessages_AddMessage", ArgFactory.LogMessages_AddMessage(Message_Text, Message_Level, Category_Name, Details_Bytes, ShowNotification_Indicator, Job_Id, Server_Id, Environment_Id));
            }

            public Task LogMessages_AddMessageAsync(String Message_Text, Int32? Message_Level = null, String Category_Name = null, Byte[] Details_Bytes = null, YNIndicator? ShowNotification_Indicator = null, Int32? Job_Id = null, Int32? Server_Id = null, Int32? Environment_Id = null)
            {
                return base.ExecuteNonQueryAsync("LogMessages_AddMessage", ArgFactory.LogMessages_AddMessage(Message_Text, Message_Level, Category_Name, Details_Bytes, ShowNotification_Indicator, Job_Id, Server_Id, Environment_Id));
            }

            /// <summary>
            /// LogMessage_Id defaults to null and is forwarded as such. What a null id deletes is
            /// decided by the procedure, not by this wrapper.
            /// </summary>
            public void LogMessages_DeleteMessages(Int32? LogMessage_Id = null)
            {
                base.ExecuteNonQuery("LogMessages_DeleteMessages", ArgFactory.LogMessages_DeleteMessages(LogMessage_Id));
            }

            public Task LogMessages_DeleteMessagesAsync(Int32? LogMessage_Id = null)
            {
                return base.ExecuteNonQueryAsync("LogMessages_DeleteMessages", ArgFactory.LogMessages_DeleteMessages(LogMessage_Id));
            }

            /// <summary>
            /// Parameterless read that maps each row to LogMessages_Categories. The sync and async
            /// forms differ only in return shape, IEnumerable versus IList.
            /// </summary>
            public IEnumerable<LogMessages_Categories> LogMessages_GetCategories()
            {
                return base.EnumerateTable<LogMessages_Categories>("LogMessages_GetCategories", ArgFactory.LogMessages_GetCategories());
            }

            public Task<IList<LogMessages_Categories>> LogMessages_GetCategoriesAsync()
            {
                return base.ExecuteTableAsync<LogMessages_Categories>("LogMessages_GetCategories", ArgFactory.LogMessages_GetCategories());
            }

            /// <summary>
            /// Single-row lookup by LogMessage_Id, mapped to LogMessages_Extended through
            /// ExecuteRow.
            /// </summary>
            public LogMessages_Extended LogMessages_GetMessage(Int32? LogMessage_Id)
            {
                return base.ExecuteRow<LogMessages_Extended>("LogMessages_GetMessage", ArgFactory.LogMessages_GetMessage(LogMessage_Id));
            }

            public Task<LogMessages_Extended> LogMessages_GetMessageAsync(Int32? LogMessage_Id)
            {
                return base.ExecuteRowAsync<LogMessages_Extended>("LogMessages_GetMessage", ArgFactory.LogMessages_GetMessage(LogMessage_Id));
            }

            /// <summary>
            /// Row_Count has no default, so every caller must pass it, if only as null. The
            /// remaining filters mirror the optional ids of LogMessages_AddMessage.
            /// </summary>
            public IEnumerable<LogMessages_Extended> LogMessages_GetMessages(Int32? Row_Count, Int32? Message_Level = null, String Category_Name = null, Int32? Job_Id = null, Int32? Server_Id = null, Int32? Environment_Id = null)
            {
                return base.EnumerateTable<LogMessages_Extended>("LogMessages_GetMessages", ArgFactory.LogMessages_GetMessages(Row_Count, Message_Level, Category_Name, Job_Id, Server_Id, Environment_Id));
            }

            public Task<IList<LogMessages_Extended>> LogMessages_GetMessagesAsync(Int32? Row_Count, Int32? Message_Level = null, String Category_Name = null, Int32? Job_Id = null, Int32? Server_Id = null, Int32? Environment_Id = null)
            {
                return base.ExecuteTableAsync<LogMessages_Extended>("LogMessages_GetMessages", ArgFactory.LogMessages_GetMessages(Row_Count, Message_Level, Category_Name, Job_Id, Server_Id, Environment_Id));
            }

            /// <summary>
            /// One method serves both create and update, chosen by whether Raft_Id is given. Index
            /// 4 lines up with Raft_Id, the last of the five arguments, so the returned value comes
            /// from that slot.
            /// </summary>
            public Int32? Rafts_CreateOrUpdateRaft(String Raft_Name, Int32? Environment_Id, String Raft_Configuration, YNIndicator? RestrictToPipelineRafts_Indicator, Int32? Raft_Id = null)
            {
                return base.ExecuteScalar<Int32?>("Rafts_CreateOrUpdateRaft", ArgFactory.Rafts_CreateOrUpdateRaft(Raft_Name, Environment_Id, Raft_Configuration, RestrictToPipelineRafts_Indicator, Raft_Id), outputParameterIndex: 4);
            }

            public Task<Int32?> Rafts_CreateOrUpdateRaftAsync(String Raft_Name, Int32? Environment_Id, String Raft_Configuration, YNIndicator? RestrictToPipelineRafts_Indicator, Int32? Raft_Id = null)
            {
                return base.ExecuteScalarAsync<Int32?>("Rafts_CreateOrUpdateRaft", ArgFactory.Rafts_CreateOrUpdateRaft(Raft_Name, Environment_Id, Raft_Configuration, RestrictToPipelineRafts_Indicator, Raft_Id), outputParameterIndex: 4);
            }

            /// <summary>
            /// Index 6 lines up with RaftItem_Id, the seventh argument. ModifiedOn_Date and
            /// ModifiedBy_User_Name come from the caller; this wrapper fills in no time or user of
            /// its own.
            /// </summary>
            public Int32? Rafts_CreateOrUpdateRaftItem(Int32? Raft_Id, Int32? RaftItemType_Code, String RaftItem_Name, DateTime? ModifiedOn_Date, String ModifiedBy_User_Name, Byte[] Content_Bytes, Int32? RaftItem_Id = null)
            {
                return base.ExecuteScalar<Int32?>("Rafts_CreateOrUpdateRaftItem", ArgFactory.Rafts_CreateOrUpdateRaftItem(Raft_Id, RaftItemType_Code, RaftItem_Name, ModifiedOn_Date, ModifiedBy_User_Name, Content_Bytes, RaftItem_Id), outputParameterIndex: 6);
            }

            public Task<Int32?> Rafts_CreateOrUpdateRaftItemAsync(Int32? Raft_Id, Int32? RaftItemType_Code, String RaftItem_Name, DateTime? ModifiedOn_Date, String ModifiedBy_User_Name, Byte[] Content_Bytes, Int32? RaftItem_Id = null)
            {
                return base.ExecuteScalarAsync<Int32?>("Rafts_CreateOrUpdateRaftItem", ArgFactory.Rafts_CreateOrUpdateRaftItem(Raft_Id, RaftItemType_Code, RaftItem_Name, ModifiedOn_Date, ModifiedBy_User_Name, Content_Bytes, RaftItem_Id), outputParameterIndex: 6);
            }

            /// <summary>
            /// Unlike the other raft create-or-update calls, this one returns no id. A variable is
            /// addressed by Raft_Id plus Variable_Name, and all four arguments must be passed.
            /// </summary>
            public void Rafts_CreateOrUpdateRaftVariable(Int32? Raft_Id, String Variable_Name, String ValueType_Code, String Variable_Value)
            {
                base.ExecuteNonQuery("Rafts_CreateOrUpdateRaftVariable", ArgFactory.Rafts_CreateOrUpdateRaftVariable(Raft_Id, Variable_Name, ValueType_Code, Variable_Value));
            }

            public Task Rafts_CreateOrUpdateRaftVariableAsync(Int32? Raft_Id, String Variable_Name, String ValueType_Code, String Variable_Value)
            {
                return base.ExecuteNonQueryAsync("Rafts_CreateOrUpdateRaftVariable", ArgFactory.Rafts_CreateOrUpdateRaftVariable(Raft_Id, Variable_Name, ValueType_Code, Variable_Value));
            }

            public void Rafts_DeleteRaft(Int32? Raft_Id)
            {
                base.ExecuteNonQuery("Rafts_DeleteRaft", ArgFactory.Rafts_DeleteRaft(Raft_Id));
            }

            public Task Rafts_DeleteRaftAsync(Int32? Raft_Id)
            {
                return base.ExecuteNonQueryAsync("Rafts_DeleteRaft", ArgFactory.Rafts_DeleteRaft(Raft_Id));
            }

            /// <summary>
            /// Finds the item by raft, type code and name rather than by RaftItem_Id, which the
            /// version and rename calls use. PurgeHistory_Indicator has no default and must be
            /// passed explicitly.
            /// </summary>
            public void Rafts_DeleteRaftItem(Int32? Raft_Id, Int32? RaftItemType_Code, String RaftItem_Name, YNIndicator? PurgeHistory_Indicator)
            {
                base.ExecuteNonQuery("Rafts_DeleteRaftItem", ArgFactory.Rafts_DeleteRaftItem(Raft_Id, RaftItemType_Code, RaftItem_Name, PurgeHistory_Indicator));
            }

            public Task Rafts_DeleteRaftItemAsync(Int32? Raft_Id, Int32? RaftItemType_Code, String RaftItem_Name, YNIndicator? PurgeHistory_Indicator)
            {
                return base.ExecuteNonQueryAsync("Rafts_DeleteRaftItem", ArgFactory.Rafts_DeleteRaftItem(Raft_Id, RaftItemType_Code, RaftItem_Name, PurgeHistory_Indicator));
            }

            /// <summary>
            /// A version is addressed by the pair RaftItem_Id and RaftItemVersion_Number. Neither
            /// argument has a default.
            /// </summary>
            public void Rafts_DeleteRaftItemVersion(Int32? RaftItem_Id, Int32? RaftItemVersion_Number)
            {
                base.ExecuteNonQuery("Rafts_DeleteRaftItemVersion", ArgFactory.Rafts_DeleteRaftItemVersion(RaftItem_Id, RaftItemVersion_Number));
            }

            public Task Rafts_DeleteRaftItemVersionAsync(Int32? RaftItem_Id, Int32? RaftItemVersion_Number)
            {
                return base.ExecuteNonQueryAsync("Rafts_DeleteRaftItemVersion", ArgFactory.Rafts_DeleteRaftItemVersion(RaftItem_Id, RaftItemVersion_Number));
            }

            /// <summary>
            /// Parameterless read mapped to DiscoveredRaftItems_Extended. It reads back the entries
            /// that Rafts_RecordDiscoveredItems stores through the procedure of the same family.
            /// </summary>
            public IEnumerable<DiscoveredRaftItems_Extended> Rafts_GetDiscoveredItems()
            {
                return base.EnumerateTable<DiscoveredRaftItems_Extended>("Rafts_GetDiscoveredItems", ArgFactory.Rafts_GetDiscoveredItems());
            }

            public Task<IList<DiscoveredRaftItems_Extended>> Rafts_GetDiscoveredItemsAsync()
            {
                return base.ExecuteTableAsync<DiscoveredRaftItems_Extended>("Rafts_GetDiscoveredItems", ArgFactory.Rafts_GetDiscoveredItems());
            }

            /// <summary>
            /// The row type is written as Tables.Rafts, and the async twin and Rafts_GetRafts use
            /// the same qualified name.
            /// </summary>
            public Tables.Rafts Rafts_GetRaft(Int32? Raft_Id)
            {
                return base.ExecuteRow<Tables.Rafts>("Rafts_GetRaft", ArgFactory.Rafts_GetRaft(Raft_Id));
            }

            public Task<Tables.Rafts> Rafts_GetRaftAsync(Int32? Raft_Id)
            {
                return base.ExecuteRowAsync<Tables.Rafts>("Rafts_GetRaft", ArgFactory.Rafts_GetRaft(Raft_Id));
            }

            /// <summary>
            /// Only Raft_Id is required. IncludeContents_Indicator is forwarded as given, null
            /// included, so whether content bytes come back when it is left out depends on the
            /// procedure.
            /// </summary>
            public IEnumerable<RaftItems_Extended> Rafts_GetRaftItems(Int32? Raft_Id, Int32? RaftItemType_Code = null, String RaftItem_Name = null, YNIndicator? IncludeContents_Indicator = null)
            {
                return base.EnumerateTable<RaftItems_Extended>("Rafts_GetRaftItems", ArgFactory.Rafts_GetRaftItems(Raft_Id, RaftItemType_Code, RaftItem_Name, IncludeContents_Indicator));
            }

            public Task<IList<RaftItems_Extended>> Rafts_GetRaftItemsAsync(Int32? Raft_Id, Int32? RaftItemType_Code = null, String RaftItem_Name = null, YNIndicator? IncludeContents_Indicator = null)
            {
                return base.ExecuteTableAsync<RaftItems_Extended>("Rafts_GetRaftItems", ArgFactory.Rafts_GetRaftItems(Raft_Id, RaftItemType_Code, RaftItem_Name, IncludeContents_Indicator));
            }

            /// <summary>
            /// Lists versions for one RaftItem_Id, mapped directly to the RaftItemVersions row type
            /// rather than an extended view.
            /// </summary>
            public IEnumerable<RaftItemVersions> Rafts_GetRaftItemVersions(Int32? RaftItem_Id)
            {
                return base.EnumerateTable<RaftItemVersions>("Rafts_GetRaftItemVersions", ArgFactory.Rafts_GetRaftItemVersions(RaftItem_Id));
            }

            public Task<IList<RaftItemVersions>> Rafts_GetRaftItemVersionsAsync(Int32? RaftItem_Id)
            {
                return base.ExecuteTableAsync<RaftItemVersions>("Rafts_GetRaftItemVersions", ArgFactory.Rafts_GetRaftItemVersions(RaftItem_Id));
            }

            /// <summary>
            /// Parameterless list of all rows the procedure returns. The synchronous form yields
            /// IEnumerable, and the async form yields IList.
            /// </summary>
            public IEnumerable<Tables.Rafts> Rafts_GetRafts()
            {
                return base.EnumerateTable<Tables.Rafts>("Rafts_GetRafts", ArgFactory.Rafts_GetRafts());
            }

            public Task<IList<Tables.Rafts>> Rafts_GetRaftsAsync()
            {
                return base.ExecuteTableAsync<Tables.Rafts>("Rafts_GetRafts", ArgFactory.Rafts_GetRafts());
            }

            /// <summary>
            /// Returns the variables stored for one raft, that is, the ones written through
            /// Rafts_CreateOrUpdateRaftVariable.
            /// </summary>
            public IEnumerable<RaftVariables> Rafts_GetRaftVariables(Int32? Raft_Id)
            {
                return base.EnumerateTable<RaftVariables>("Rafts_GetRaftVariables", ArgFactory.Rafts_GetRaftVariables(Raft_Id));
            }

            public Task<IList<RaftVariables>> Rafts_GetRaftVariablesAsync(Int32? Raft_Id)
            {
                return base.ExecuteTableAsync<RaftVariables>("Rafts_GetRaftVariables", ArgFactory.Rafts_GetRaftVariables(Raft_Id));
            }

            /// <summary>
            /// The whole sequence goes to ArgFactory in a single call, so one procedure execution
            /// receives every entry rather than one call per item.
            /// </summary>
            public void Rafts_RecordDiscoveredItems(IEnumerable<DiscoveredRaftItemEntry> DiscoveredRaftItemEntry_Table)
            {
                base.ExecuteNonQuery("Rafts_RecordDiscoveredItems", ArgFactory.Rafts_RecordDiscoveredItems(DiscoveredRaftItemEntry_Table));
            }

            public Task Rafts_RecordDiscoveredItemsAsync(IEnumerable<DiscoveredRaftItemEntry> DiscoveredRaftItemEntry_Table)
            {
                return base.ExecuteNonQueryAsync("Rafts_RecordDiscoveredItems", ArgFactory.Rafts_RecordDiscoveredItems(DiscoveredRaftItemEntry_Table));
            }

            /// <summary>
            /// Renames by RaftItem_Id alone. The raft and type code are not passed, unlike
            /// Rafts_DeleteRaftItem.
            /// </summary>
            public void Rafts_RenameRaftItem(Int32? RaftItem_Id, String RaftItem_Name)
            {
                base.ExecuteNonQuery("Rafts_RenameRaftItem", ArgFactory.Rafts_RenameRaftItem(RaftItem_Id, RaftItem_Name));
            }

            public Task Rafts_RenameRaftItemAsync(Int32? RaftItem_Id, String RaftItem_Name)
            {
                return base.ExecuteNonQueryAsync("Rafts_RenameRaftItem", ArgFactory.Rafts_RenameRaftItem(RaftItem_Id, RaftItem_Name));
            }

            /// <summary>
            /// Create and update share this method. Index 4 lines up with SecureResource_Id, the
            /// fifth argument after name, description, configuration XML and credential name.
            /// </summary>
            public Int32? SecureResources_CreateOrUpdateSecureResource(String SecureResource_Name, String SecureResource_Description, String Configuration_Xml, String Credential_Name, Int32? SecureResource_Id = null)
            {
                return base.ExecuteScalar<Int32?>("SecureResources_CreateOrUpdateSecureResource", ArgFactory.SecureResources_CreateOrUpdateSecureResource(SecureResource_Name, SecureResource_Description, Configuration_Xml, Credential_Name, SecureResource_Id), outputParameterIndex: 4);
            }

            public Task<Int32?> SecureResources_CreateOrUpdateSecureResourceAsync(String SecureResource_Name, String SecureResource_Description, String Configuration_Xml, String Credential_Name, Int32? SecureResource_Id = null)
            {
                return base.ExecuteScalarAsync<Int32?>("SecureResources_CreateOrUpdateSecureResource", ArgFactory.SecureResources_CreateOrUpdateSecureResource(SecureResource_Name, SecureResource_Description, Configuration_Xml, Credential_Name, SecureResource_Id), outputParameterIndex: 4);
            }

            /// <summary>
            /// Deletes by id and returns nothing, so the caller gets no signal about whether a row
            /// existed.
            /// </summary>
            public void SecureResources_DeleteSecureResource(Int32? SecureResource_Id)
            {
                base.ExecuteNonQuery("SecureResources_DeleteSecureResource", ArgFactory.SecureResources_DeleteSecureResource(SecureResource_Id));
            }

            public Task SecureResources_DeleteSecureResourceAsync(Int32? SecureResource_Id)
            {
                return base.ExecuteNonQueryAsync("SecureResources_DeleteSecureResource", ArgFactory.SecureResources_DeleteSecureResource(SecureResource_Id));
            }

            /// <summary>
            /// Single-row lookup mapped straight to the SecureResources row type.
            /// </summary>
            public SecureResources SecureResources_GetSecureResource(Int32? SecureResource_Id)
            {
                return base.ExecuteRow<SecureResources>("SecureResources_GetSecureResource", ArgFactory.SecureResources_GetSecureResource(SecureResource_Id));
            }

            public Task<SecureResources> SecureResources_GetSecureResourceAsync(Int32? SecureResource_Id)
            {
                return base.ExecuteRowAsync<SecureResources>("SecureResources_GetSecureResource", ArgFactory.SecureResources_GetSecureResource(SecureResource_Id));
            }

            /// <summary>
            /// Parameterless list. It takes no filters, so any narrowing of the results must happen
            /// after the call.
            /// </summary>
            public IEnumerable<SecureResources> SecureResources_GetSecureResources()
            {
                return base.EnumerateTable<SecureResources>("SecureResources_GetSecureResources", ArgFactory.SecureResources_GetSecureResources());
            }

            public Task<IList<SecureResources>> SecureResources_GetSecureResourcesAsync()
            {
                return base.ExecuteTableAsync<SecureResources>("SecureResources_GetSecureResources", ArgFactory.SecureResources_GetSecureResources());
            }

            /// <summary>
            /// Index 0 lines up with Privilege_Id, which comes first here, unlike most scalar calls
            /// in this class, where the id comes last. All seven arguments are required
            /// positionally.
            /// </summary>
            public Int32? Security_AddPrivilege(Int32? Privilege_Id, Int32? UserDirectory_Id, String Principal_Name, String PrincipalType_Code, Int32? Role_Id, Int32? Environment_Id, String PrivilegeType_Code)
            {
                return base.ExecuteScalar<Int32?>("Security_AddPrivilege", ArgFactory.Security_AddPrivilege(Privilege_Id, UserDirectory_Id, Principal_Name, PrincipalType_Code, Role_Id, Environment_Id, PrivilegeType_Code), outputParameterIndex: 0);
            }

            public Task<Int32?> Security_AddPrivilegeAsync(Int32? Privilege_Id, Int32? UserDirectory_Id, String Principal_Name, String PrincipalType_Code, Int32? Role_Id, Int32? Environment_Id, String PrivilegeType_Code)
            {
                return base.ExecuteScalarAsync<Int32?>("Security_AddPrivilege", ArgFactory.Security_AddPrivilege(Privilege_Id, UserDirectory_Id, Principal_Name, PrincipalType_Code, Role_Id, Environment_Id, PrivilegeType_Code), outputParameterIndex: 0);
            }

            /// <summary>
            /// Role_Id is first, so the output index is 0. Tasks_Csv travels as one unparsed
            /// string.
            /// </summary>
            public Int32? Security_CreateOrUpdateRole(Int32? Role_Id, String Role_Name, String Role_Description, String Tasks_Csv)
            {
                return base.ExecuteScalar<Int32?>("Security_CreateOrUpdateRole", ArgFactory.Security_CreateOrUpdateRole(Role_Id, Role_Name, Role_Description, Tasks_Csv), outputParameterIndex: 0);
            }

            public Task<Int32?> Security_CreateOrUpdateRoleAsync(Int32? Role_Id, String Role_Name, String Role_Description, String Tasks_Csv)
            {
                return base.ExecuteScalarAsync<Int32?>("Security_CreateOrUpdateRole", ArgFactory.Security_CreateOrUpdateRole(Role_Id, Role_Name, Role_Description, Tasks_Csv), outputParameterIndex: 0);
            }

            /// <summary>
            /// Deletes by Role_Id and returns nothing.
            /// </summary>
            public void Security_DeleteRole(Int32? Role_Id)
            {
                base.ExecuteNonQuery("Security_DeleteRole", ArgFactory.Security_DeleteRole(Role_Id));
            }

            public Task Security_DeleteRoleAsync(Int32? Role_Id)
            {
                return base.ExecuteNonQueryAsync("Security_DeleteRole", ArgFactory.Security_DeleteRole(Role_Id));
            }

            /// <summary>
            /// The argument order is the reverse of Security_CreateOrUpdateRole: Tasks_Csv is at 0
            /// and Role_Id at 1, hence index 1. Role_Id is optional here.
            /// </summary>
            public Int32? Security_GetOrAddAnonymousRole(String Tasks_Csv, Int32? Role_Id = null)
            {
                return base.ExecuteScalar<Int32?>("Security_GetOrAddAnonymousRole", ArgFactory.Security_GetOrAddAnonymousRole(Tasks_Csv, Role_Id), outputParameterIndex: 1);
            }

            public Task<Int32?> Security_GetOrAddAnonymousRoleAsync(String Tasks_Csv, Int32? Role_Id = null)
            {
                return base.ExecuteScalarAsync<Int32?>("Security_GetOrAddAnonymousRole", ArgFactory.Security_GetOrAddAnonymousRole(Tasks_Csv, Role_Id), outputParameterIndex: 1);
            }

            /// <summary>
            /// UserDirectory_Id has no default and must be passed. PrincipalType_Code is an
            /// optional filter forwarded as given.
            /// </summary>
            public IEnumerable<Privileges_Extended> Security_GetPrivileges(Int32? UserDirectory_Id, String PrincipalType_Code = null)
            {
                return base.EnumerateTable<Privileges_Extended>("Security_GetPrivileges", ArgFactory.Security_GetPrivileges(UserDirectory_Id, PrincipalType_Code));
            }

            public Task<IList<Privileges_Extended>> Security_GetPrivilegesAsync(Int32? UserDirectory_Id, String PrincipalType_Code = null)
            {
                return base.ExecuteTableAsync<Privileges_Extended>("Security_GetPrivileges", ArgFactory.Security_GetPrivileges(UserDirectory_Id, PrincipalType_Code));
            }
        }
    }
}

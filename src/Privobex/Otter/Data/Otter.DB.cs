/*
 * Wraps the database's stored procedures as typed methods on the nested Context class, grouped by
 * region, with most procedures given a blocking method and a Task-returning twin. Every method
 * builds its argument set through the ArgFactory member of the same name and passes that set, with
 * the procedure name as a string literal, to a shared helper. ExecuteNonQuery is used when nothing
 * is read back, ExecuteScalar with an output index when one value is read back, ExecuteRow for a
 * single row, and EnumerateTable or ExecuteTableAsync for a table. Only the
 * Infrastructure_GetInfrastructure pair reads a data reader directly, pulling seven result sets in
 * a fixed order into one output object. No method checks its arguments, so nulls and empty strings
 * reach ArgFactory unchanged.
 */
using System.Linq;

namespace Privobex.Otter.Data
{
    public static partial class DB
    {
        partial class Context
        {
            #region Environments
            /// <summary>
            /// Unlike most procedures here, this one has only a Task-returning form and no blocking
            /// twin. Environment_Id defaults to a null int? and is forwarded as given, so nothing
            /// in this method chooses between the two cases its name describes. ServerIds_Csv is
            /// handed on as one string, so the caller must build the list format the procedure
            /// expects.
            /// </summary>
            public System.Threading.Tasks.Task<int?> Environments_CreateOrUpdateEnvironmentAsync(string Environment_Name, string ServerIds_Csv, int? Parent_Environment_Id, int? Environment_Id = default(int?))
            {
                // Output index 3 is the zero-based position of Environment_Id among the four
                // arguments: Environment_Name 0, ServerIds_Csv 1, Parent_Environment_Id 2,
                // Environment_Id 3. The scalar comes back typed int?. If the parameter list gains
                // a member or is reordered, this index must be updated to match.
                return ExecuteScalarAsync<int?>(
                    procedureName: "Environments_CreateOrUpdateEnvironment",
                    arguments: ArgFactory.Environments_CreateOrUpdateEnvironment(Environment_Name: Environment_Name, ServerIds_Csv: ServerIds_Csv, Parent_Environment_Id: Parent_Environment_Id, Environment_Id: Environment_Id),
                    outputIndexes: new[] { 3 }
               );
            }
            /// <summary>
            /// Nothing is returned, so the caller cannot tell from a return value whether any
            /// environment had this id.
            /// </summary>
            public void Environments_DeleteEnvironment(int? Environment_Id)
            {
                this.ExecuteNonQuery(
                    procedureName: "Environments_DeleteEnvironment",
                    arguments: ArgFactory.Environments_DeleteEnvironment(Environment_Id: Environment_Id)
               );
            }
            /// <summary>
            /// The helper's Task is returned without being awaited, so this method has no async
            /// state machine. Because the method is not async, an exception thrown while ArgFactory
            /// builds the arguments is raised at call time and is not stored in the returned Task.
            /// </summary>
            public System.Threading.Tasks.Task Environments_DeleteEnvironmentAsync(int? Environment_Id)
            {
                return this.ExecuteNonQueryAsync(
                    procedureName: "Environments_DeleteEnvironment",
                    arguments: ArgFactory.Environments_DeleteEnvironment(Environment_Id: Environment_Id)
               );
            }
            /// <summary>
            /// Both lookup keys are optional and both are forwarded as given. This method neither
            /// requires one of them nor stops a caller from setting both, so the result for an
            /// all-null call, or for two keys that disagree, depends entirely on the procedure.
            /// ExecuteRow maps the row to one Environments_Extended object.
            /// </summary>
            public Tables.Environments_Extended Environments_GetEnvironment(int? Environment_Id = default(int?), string Environment_Name = null)
            {
                return this.ExecuteRow<Tables.Environments_Extended>(
                    procedureName: "Environments_GetEnvironment",
                    arguments: ArgFactory.Environments_GetEnvironment(Environment_Id: Environment_Id, Environment_Name: Environment_Name)
               );
            }
            /// <summary>
            /// Takes the same two optional keys and calls the same procedure as
            /// Environments_GetEnvironment, through the Task-returning row helper.
            /// </summary>
            public System.Threading.Tasks.Task<Tables.Environments_Extended> Environments_GetEnvironmentAsync(int? Environment_Id = default(int?), string Environment_Name = null)
            {
                return this.ExecuteRowAsync<Tables.Environments_Extended>(
                    procedureName: "Environments_GetEnvironment",
                    arguments: ArgFactory.Environments_GetEnvironment(Environment_Id: Environment_Id, Environment_Name: Environment_Name)
               );
            }
            /// <summary>
            /// The blocking form is typed IEnumerable, from EnumerateTable, while the Task form is
            /// typed IList. Callers of this method should treat the result as a sequence and not
            /// cast it to a list.
            /// </summary>
            public System.Collections.Generic.IEnumerable<Tables.Environments_Extended> Environments_GetEnvironments()
            {
                return this.EnumerateTable<Tables.Environments_Extended>(
                    procedureName: "Environments_GetEnvironments",
                    arguments: ArgFactory.Environments_GetEnvironments()
               );
            }
            /// <summary>
            /// Returns IList, so a caller gets indexed access and a Count, which the blocking
            /// twin's IEnumerable type does not offer.
            /// </summary>
            public System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.Environments_Extended>> Environments_GetEnvironmentsAsync()
            {
                return this.ExecuteTableAsync<Tables.Environments_Extended>(
                    procedureName: "Environments_GetEnvironments",
                    arguments: ArgFactory.Environments_GetEnvironments()
               );
            }
            /// <summary>
            /// Both filters default to null and are forwarded as given. Rows come back in the slim
            /// Environments_Slim shape, not the extended shape that the other environment reads
            /// use.
            /// </summary>
            public System.Collections.Generic.IEnumerable<Tables.Environments_Slim> Environments_GetEnvironmentsForContext(int? Server_Id = default(int?), int? ServerRole_Id = default(int?))
            {
                return this.EnumerateTable<Tables.Environments_Slim>(
                    procedureName: "Environments_GetEnvironmentsForContext",
                    arguments: ArgFactory.Environments_GetEnvironmentsForContext(Server_Id: Server_Id, ServerRole_Id: ServerRole_Id)
               );
            }
            /// <summary>
            /// Takes the same two optional filters as the blocking form and returns the slim rows
            /// as an IList.
            /// </summary>
            public System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.Environments_Slim>> Environments_GetEnvironmentsForContextAsync(int? Server_Id = default(int?), int? ServerRole_Id = default(int?))
            {
                return this.ExecuteTableAsync<Tables.Environments_Slim>(
                    procedureName: "Environments_GetEnvironmentsForContext",
                    arguments: ArgFactory.Environments_GetEnvironmentsForContext(Server_Id: Server_Id, ServerRole_Id: ServerRole_Id)
               );
            }
            #endregion
            #region EnvironmentServers
            /// <summary>
            /// Takes no arguments; ArgFactory is still called, so every procedure call goes through
            /// the same argument-building path.
            /// </summary>
            public System.Collections.Generic.IEnumerable<Tables.EnvironmentServers> EnvironmentServers_GetEnvironmentServers()
            {
                return this.EnumerateTable<Tables.EnvironmentServers>(
                    procedureName: "EnvironmentServers_GetEnvironmentServers",
                    arguments: ArgFactory.EnvironmentServers_GetEnvironmentServers()
               );
            }
            /// <summary>
            /// The async twin of the parameterless read above, with the result typed IList.
            /// </summary>
            public System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.EnvironmentServers>> EnvironmentServers_GetEnvironmentServersAsync()
            {
                return this.ExecuteTableAsync<Tables.EnvironmentServers>(
                    procedureName: "EnvironmentServers_GetEnvironmentServers",
                    arguments: ArgFactory.EnvironmentServers_GetEnvironmentServers()
               );
            }
            #endregion
            #region ExclusiveLocks
            /// <summary>
            /// Output index 2 is the position of Lock_Sequence (Token_Name 0, Execution_Id 1,
            /// Lock_Sequence 2), and the value read back is typed int?. Lock_Sequence is the same
            /// parameter name that ReleaseLock and TryAcquireLock take as input.
            /// </summary>
            public int? ExclusiveLocks_EnterLock(string Token_Name, int? Execution_Id, int? Lock_Sequence = default(int?))
            {
                return ExecuteScalar<int?>(
                    procedureName: "ExclusiveLocks_EnterLock",
                    arguments: ArgFactory.ExclusiveLocks_EnterLock(Token_Name: Token_Name, Execution_Id: Execution_Id, Lock_Sequence: Lock_Sequence),
                    outputIndexes: new[] { 2 }
               );
            }
            /// <summary>
            /// Uses the same arguments and the same output index 2 as the blocking form; keep the
            /// two aligned when the parameters change.
            /// </summary>
            public System.Threading.Tasks.Task<int?> ExclusiveLocks_EnterLockAsync(string Token_Name, int? Execution_Id, int? Lock_Sequence = default(int?))
            {
                return ExecuteScalarAsync<int?>(
                    procedureName: "ExclusiveLocks_EnterLock",
                    arguments: ArgFactory.ExclusiveLocks_EnterLock(Token_Name: Token_Name, Execution_Id: Execution_Id, Lock_Sequence: Lock_Sequence),
                    outputIndexes: new[] { 2 }
               );
            }
            /// <summary>
            /// Takes only the token name and sequence. Unlike EnterLock, no Execution_Id is passed
            /// here.
            /// </summary>
            public void ExclusiveLocks_ReleaseLock(string Token_Name, int? Lock_Sequence)
            {
                this.ExecuteNonQuery(
                    procedureName: "ExclusiveLocks_ReleaseLock",
                    arguments: ArgFactory.ExclusiveLocks_ReleaseLock(Token_Name: Token_Name, Lock_Sequence: Lock_Sequence)
               );
            }
            /// <summary>
            /// The Task form of ReleaseLock, with the same two arguments.
            /// </summary>
            public System.Threading.Tasks.Task ExclusiveLocks_ReleaseLockAsync(string Token_Name, int? Lock_Sequence)
            {
                return this.ExecuteNonQueryAsync(
                    procedureName: "ExclusiveLocks_ReleaseLock",
                    arguments: ArgFactory.ExclusiveLocks_ReleaseLock(Token_Name: Token_Name, Lock_Sequence: Lock_Sequence)
               );
            }
            /// <summary>
            /// Output index 2 is the position of Acquired_Indicator (Token_Name 0, Lock_Sequence 1,
            /// Acquired_Indicator 2), so callers normally leave that argument at its null default
            /// and read the result. The result is a nullable YNIndicator, so callers must handle
            /// null as well as the indicator's values.
            /// </summary>
            public Privobex.Data.YNIndicator? ExclusiveLocks_TryAcquireLock(string Token_Name, int? Lock_Sequence, Privobex.Data.YNIndicator? Acquired_Indicator = default(Privobex.Data.YNIndicator?))
            {
                return ExecuteScalar<Privobex.Data.YNIndicator?>(
                    procedureName: "ExclusiveLocks_TryAcquireLock",
                    arguments: ArgFactory.ExclusiveLocks_TryAcquireLock(Token_Name: Token_Name, Lock_Sequence: Lock_Sequence, Acquired_Indicator: Acquired_Indicator),
                    outputIndexes: new[] { 2 }
               );
            }
            /// <summary>
            /// Uses the same argument order and output index as the blocking form, with the
            /// nullable YNIndicator result wrapped in a Task.
            /// </summary>
            public System.Threading.Tasks.Task<Privobex.Data.YNIndicator?> ExclusiveLocks_TryAcquireLockAsync(string Token_Name, int? Lock_Sequence, Privobex.Data.YNIndicator? Acquired_Indicator = default(Privobex.Data.YNIndicator?))
            {
                return ExecuteScalarAsync<Privobex.Data.YNIndicator?>(
                    procedureName: "ExclusiveLocks_TryAcquireLock",
                    arguments: ArgFactory.ExclusiveLocks_TryAcquireLock(Token_Name: Token_Name, Lock_Sequence: Lock_Sequence, Acquired_Indicator: Acquired_Indicator),
                    outputIndexes: new[] { 2 }
               );
            }
            #endregion
            #region Executions
            /// <summary>
            /// ServerId_Csv is passed on as a single string. The method does no splitting, trimming
            /// or duplicate removal; those are left to the caller and the procedure.
            /// </summary>
            public void Executions_AddJobServers(int? Execution_Id, string ServerId_Csv)
            {
                this.ExecuteNonQuery(
                    procedureName: "Executions_AddJobServers",
                    arguments: ArgFactory.Executions_AddJobServers(Execution_Id: Execution_Id, ServerId_Csv: ServerId_Csv)
               );
            }
            public System.Threading.Tasks.Task Executions_AddJobServersAsync(int? Execution_Id, string ServerId_Csv)
            {
                return this.ExecuteNonQueryAsync(
                    procedureName: "Executions_AddJobServers",
                    arguments: ArgFactory.Executions_AddJobServers(Execution_Id: Execution_Id, ServerId_Csv: ServerId_Csv)
               );
            }
            /// <summary>
            /// LogEntries_Table is handed to ArgFactory as given and is not enumerated in this
            /// method. Its rows are of TableTypes.ScopedExecutionLogEntry. Start_Sequence has no
            /// default, so callers must pass it, though it may be null.
            /// </summary>
            public void Executions_AddLogEntries(int? Execution_Id, int? Scope_Sequence, System.Collections.Generic.IEnumerable<TableTypes.ScopedExecutionLogEntry> LogEntries_Table, int? Start_Sequence)
            {
                this.ExecuteNonQuery(
                    procedureName: "Executions_AddLogEntries",
                    arguments: ArgFactory.Executions_AddLogEntries(Execution_Id: Execution_Id, Scope_Sequence: Scope_Sequence, LogEntries_Table: LogEntries_Table, Start_Sequence: Start_Sequence)
               );
            }
            public System.Threading.Tasks.Task Executions_AddLogEntriesAsync(int? Execution_Id, int? Scope_Sequence, System.Collections.Generic.IEnumerable<TableTypes.ScopedExecutionLogEntry> LogEntries_Table, int? Start_Sequence)
            {
                return this.ExecuteNonQueryAsync(
                    procedureName: "Executions_AddLogEntries",
                    arguments: ArgFactory.Executions_AddLogEntries(Execution_Id: Execution_Id, Scope_Sequence: Scope_Sequence, LogEntries_Table: LogEntries_Table, Start_Sequence: Start_Sequence)
               );
            }
            /// <summary>
            /// LogEntry_Text is a byte array, so any text encoding happens before this call.
            /// LogEntry_Sequence is an optional trailing argument, like the output-read arguments
            /// of the scalar methods. Here, though, ExecuteNonQuery is used with no output index,
            /// so no value is read back from it.
            /// </summary>
            public void Executions_AddLogEntry(int? Execution_Id, int? Scope_Sequence, int? LogEntry_Level, byte[] LogEntry_Text, System.DateTime? LogEntry_Date, int? LogEntry_Sequence = default(int?))
            {
                this.ExecuteNonQuery(
                    procedureName: "Executions_AddLogEntry",
                    arguments: ArgFactory.Executions_AddLogEntry(Execution_Id: Execution_Id, Scope_Sequence: Scope_Sequence, LogEntry_Level: LogEntry_Level, LogEntry_Text: LogEntry_Text, LogEntry_Date: LogEntry_Date, LogEntry_Sequence: LogEntry_Sequence)
               );
            }
            /// <summary>
            /// Takes the same six arguments, in the same order, as the blocking form.
            /// </summary>
            public System.Threading.Tasks.Task Executions_AddLogEntryAsync(int? Execution_Id, int? Scope_Sequence, int? LogEntry_Level, byte[] LogEntry_Text, System.DateTime? LogEntry_Date, int? LogEntry_Sequence = default(int?))
            {
                return this.ExecuteNonQueryAsync(
                    procedureName: "Executions_AddLogEntry",
                    arguments: ArgFactory.Executions_AddLogEntry(Execution_Id: Execution_Id, Scope_Sequence: Scope_Sequence, LogEntry_Level: LogEntry_Level, LogEntry_Text: LogEntry_Text, LogEntry_Date: LogEntry_Date, LogEntry_Sequence: LogEntry_Sequence)
               );
            }
            /// <summary>
            /// Takes only the execution id, with nothing else to set and nothing read back.
            /// </summary>
            public void Executions_BeginExecution(int? Execution_Id)
            {
                this.ExecuteNonQuery(
                    procedureName: "Executions_BeginExecution",
                    arguments: ArgFactory.Executions_BeginExecution(Execution_Id: Execution_Id)
               );
            }
            /// <summary>
            /// The Task form of Executions_BeginExecution.
            /// </summary>
            public System.Threading.Tasks.Task Executions_BeginExecutionAsync(int? Execution_Id)
            {
                return this.ExecuteNonQueryAsync(
                    procedureName: "Executions_BeginExecution",
                    arguments: ArgFactory.Executions_BeginExecution(Execution_Id: Execution_Id)
               );
            }
            /// <summary>
            /// CanceledBy_User_Name is forwarded as given; the method does not fill in a current
            /// user when it is null.
            /// </summary>
            public void Executions_CancelExecution(int? Execution_Id, string CanceledBy_User_Name)
            {
                this.ExecuteNonQuery(
                    procedureName: "Executions_CancelExecution",
                    arguments: ArgFactory.Executions_CancelExecution(Execution_Id: Execution_Id, CanceledBy_User_Name: CanceledBy_User_Name)
               );
            }
            /// <summary>
            /// The Task form of the cancel call, with the same two arguments.
            /// </summary>
            public System.Threading.Tasks.Task Executions_CancelExecutionAsync(int? Execution_Id, string CanceledBy_User_Name)
            {
                return this.ExecuteNonQueryAsync(
                    procedureName: "Executions_CancelExecution",
                    arguments: ArgFactory.Executions_CancelExecution(Execution_Id: Execution_Id, CanceledBy_User_Name: CanceledBy_User_Name)
               );
            }
            /// <summary>
            /// End_Date and ExecutionStatus_Code both default to null. When they are omitted, nulls
            /// are sent, and no current time or status is filled in here.
            /// </summary>
            public void Executions_CompleteExecution(int? Execution_Id, System.DateTime? End_Date = default(System.DateTime?), string ExecutionStatus_Code = null)
            {
                this.ExecuteNonQuery(
                    procedureName: "Executions_CompleteExecution",
                    arguments: ArgFactory.Executions_CompleteExecution(Execution_Id: Execution_Id, End_Date: End_Date, ExecutionStatus_Code: ExecutionStatus_Code)
               );
            }
            /// <summary>
            /// The Task form, with the same two optional arguments defaulting to null.
            /// </summary>
            public System.Threading.Tasks.Task Executions_CompleteExecutionAsync(int? Execution_Id, System.DateTime? End_Date = default(System.DateTime?), string ExecutionStatus_Code = null)
            {
                return this.ExecuteNonQueryAsync(
                    procedureName: "Executions_CompleteExecution",
                    arguments: ArgFactory.Executions_CompleteExecution(Execution_Id: Execution_Id, End_Date: End_Date, ExecutionStatus_Code: ExecutionStatus_Code)
               );
            }
            /// <summary>
            /// HighestLogEntry_Level and SetHighest_Indicator are optional and default to null.
            /// End_Date is required positionally, but its type is nullable.
            /// </summary>
            public void Executions_CompleteLogScope(int? Execution_Id, int? Scope_Sequence, System.DateTime? End_Date, int? HighestLogEntry_Level = default(int?), Privobex.Data.YNIndicator? SetHighest_Indicator = default(Privobex.Data.YNIndicator?))
            {
                this.ExecuteNonQuery(
                    procedureName: "Executions_CompleteLogScope",
                    arguments: ArgFactory.Executions_CompleteLogScope(Execution_Id: Execution_Id, Scope_Sequence: Scope_Sequence, End_Date: End_Date, HighestLogEntry_Level: HighestLogEntry_Level, SetHighest_Indicator: SetHighest_Indicator)
               );
            }
            /// <summary>
            /// The Task form of Executions_CompleteLogScope, with the same argument list.
            /// </summary>
            public System.Threading.Tasks.Task Executions_CompleteLogScopeAsync(int? Execution_Id, int? Scope_Sequence, System.DateTime? End_Date, int? HighestLogEntry_Level = default(int?), Privobex.Data.YNIndicator? SetHighest_Indicator = default(Privobex.Data.YNIndicator?))
            {
                return this.ExecuteNonQueryAsync(
                    procedureName: "Executions_CompleteLogScope",
                    arguments: ArgFactory.Executions_CompleteLogScope(Execution_Id: Execution_Id, Scope_Sequence: Scope_Sequence, End_Date: End_Date, HighestLogEntry_Level: HighestLogEntry_Level, SetHighest_Indicator: SetHighest_Indicator)
               );
            }
            /// <summary>
            /// Only ExecutionType_Code is required; the other nine arguments default to null.
            /// Output index 9 is Execution_Id, the tenth argument. Counting from 0:
            /// ExecutionType_Code, Start_Date, ExecutionRunState_Code, ExecutionType_Name,
            /// Execution_Configuration, Job_Id, Server_Id, AssignClusterNode_Indicator,
            /// CreatedBy_User_Name, then Execution_Id at 9. Any new parameter placed before it
            /// shifts that index.
            /// </summary>
            public int? Executions_CreateExecution(string ExecutionType_Code, System.DateTime? Start_Date = default(System.DateTime?), string ExecutionRunState_Code = null, string ExecutionType_Name = null, string Execution_Configuration = null, int? Job_Id = default(int?), int? Server_Id = default(int?), Privobex.Data.YNIndicator? AssignClusterNode_Indicator = default(Privobex.Data.YNIndicator?), string CreatedBy_User_Name = null, int? Execution_Id = default(int?))
            {
                return ExecuteScalar<int?>(
                    procedureName: "Executions_CreateExecution",
                    arguments: ArgFactory.Executions_CreateExecution(ExecutionType_Code: ExecutionType_Code, Start_Date: Start_Date, ExecutionRunState_Code: ExecutionRunState_Code, ExecutionType_Name: ExecutionType_Name, Execution_Configuration: Execution_Configuration, Job_Id: Job_Id, Server_Id: Server_Id, AssignClusterNode_Indicator: AssignClusterNode_Indicator, CreatedBy_User_Name: CreatedBy_User_Name, Execution_Id: Execution_Id),
                    outputIndexes: new[] { 9 }
               );
            }
            /// <summary>
            /// Uses the same ten arguments and output index 9 as the blocking form. A change to one
            /// of them must be repeated here.
            /// </summary>
            public System.Threading.Tasks.Task<int?> Executions_CreateExecutionAsync(string ExecutionType_Code, System.DateTime? Start_Date = default(System.DateTime?), string ExecutionRunState_Code = null, string ExecutionType_Name = null, string Execution_Configuration = null, int? Job_Id = default(int?), int? Server_Id = default(int?), Privobex.Data.YNIndicator? AssignClusterNode_Indicator = default(Privobex.Data.YNIndicator?), string CreatedBy_User_Name = null, int? Execution_Id = default(int?))
            {
                return ExecuteScalarAsync<int?>(
                    procedureName: "Executions_CreateExecution",
                    arguments: ArgFactory.Executions_CreateExecution(ExecutionType_Code: ExecutionType_Code, Start_Date: Start_Date, ExecutionRunState_Code: ExecutionRunState_Code, ExecutionType_Name: ExecutionType_Name, Execution_Configuration: Execution_Configuration, Job_Id: Job_Id, Server_Id: Server_Id, AssignClusterNode_Indicator: AssignClusterNode_Indicator, CreatedBy_User_Name: CreatedBy_User_Name, Execution_Id: Execution_Id),
                    outputIndexes: new[] { 9 }
               );
            }
            /// <summary>
            /// Output index 4 is Scope_Sequence (Execution_Id 0, Scope_Name 1,
            /// Parent_Scope_Sequence 2, Start_Date 3, Scope_Sequence 4), and the value read back is
            /// typed int?. Scope_Name is passed as bytes, already encoded by the caller.
            /// Parent_Scope_Sequence has no default, but a null can be passed.
            /// </summary>
            public int? Executions_CreateLogScope(int? Execution_Id, byte[] Scope_Name, int? Parent_Scope_Sequence, System.DateTime? Start_Date, int? Scope_Sequence = default(int?))
            {
                return ExecuteScalar<int?>(
                    procedureName: "Executions_CreateLogScope",
                    arguments: ArgFactory.Executions_CreateLogScope(Execution_Id: Execution_Id, Scope_Name: Scope_Name, Parent_Scope_Sequence: Parent_Scope_Sequence, Start_Date: Start_Date, Scope_Sequence: Scope_Sequence),
                    outputIndexes: new[] { 4 }
               );
            }
            /// <summary>
            /// Uses the same argument order and output index 4 as the blocking form.
            /// </summary>
            public System.Threading.Tasks.Task<int?> Executions_CreateLogScopeAsync(int? Execution_Id, byte[] Scope_Name, int? Parent_Scope_Sequence, System.DateTime? Start_Date, int? Scope_Sequence = default(int?))
            {
                return ExecuteScalarAsync<int?>(
                    procedureName: "Executions_CreateLogScope",
                    arguments: ArgFactory.Executions_CreateLogScope(Execution_Id: Execution_Id, Scope_Name: Scope_Name, Parent_Scope_Sequence: Parent_Scope_Sequence, Start_Date: Start_Date, Scope_Sequence: Scope_Sequence),
                    outputIndexes: new[] { 4 }
               );
            }
            /// <summary>
            /// Takes only the execution id and returns nothing.
            /// </summary>
            public void Executions_DeleteExecution(int? Execution_Id)
            {
                this.ExecuteNonQuery(
                    procedureName: "Executions_DeleteExecution",
                    arguments: ArgFactory.Executions_DeleteExecution(Execution_Id: Execution_Id)
               );
            }
            /// <summary>
            /// The Task form of Executions_DeleteExecution.
            /// </summary>
            public System.Threading.Tasks.Task Executions_DeleteExecutionAsync(int? Execution_Id)
            {
                return this.ExecuteNonQueryAsync(
                    procedureName: "Executions_DeleteExecution",
                    arguments: ArgFactory.Executions_DeleteExecution(Execution_Id: Execution_Id)
               );
            }
            /// <summary>
            /// ExecuteRow maps one result row to an Executions_Extended object; that is the same
            /// row type the list reads below return.
            /// </summary>
            public Tables.Executions_Extended Executions_GetExecution(int? Execution_Id)
            {
                return this.ExecuteRow<Tables.Executions_Extended>(
                    procedureName: "Executions_GetExecution",
                    arguments: ArgFactory.Executions_GetExecution(Execution_Id: Execution_Id)
               );
            }
            /// <summary>
            /// The Task form of the single-execution read.
            /// </summary>
            public System.Threading.Tasks.Task<Tables.Executions_Extended> Executions_GetExecutionAsync(int? Execution_Id)
            {
                return this.ExecuteRowAsync<Tables.Executions_Extended>(
                    procedureName: "Executions_GetExecution",
                    arguments: ArgFactory.Executions_GetExecution(Execution_Id: Execution_Id)
               );
            }
            /// <summary>
            /// Returns ScopedExecutionLogs rows, a different row type from the
            /// ScopedExecutionLogEntries that the log-entry reads return.
            /// </summary>
            public System.Collections.Generic.IEnumerable<Tables.ScopedExecutionLogs> Executions_GetExecutionLogScopes(int? Execution_Id)
            {
                return this.EnumerateTable<Tables.ScopedExecutionLogs>(
                    procedureName: "Executions_GetExecutionLogScopes",
                    arguments: ArgFactory.Executions_GetExecutionLogScopes(Execution_Id: Execution_Id)
               );
            }
            /// <summary>
            /// The Task form, with the result typed IList.
            /// </summary>
            public System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.ScopedExecutionLogs>> Executions_GetExecutionLogScopesAsync(int? Execution_Id)
            {
                return this.ExecuteTableAsync<Tables.ScopedExecutionLogs>(
                    procedureName: "Executions_GetExecutionLogScopes",
                    arguments: ArgFactory.Executions_GetExecutionLogScopes(Execution_Id: Execution_Id)
               );
            }
            /// <summary>
            /// All four filters default to null and are forwarded unchanged. Execution_Count is
            /// passed through as given, and no default cap is applied here.
            /// </summary>
            public System.Collections.Generic.IEnumerable<Tables.Executions_Extended> Executions_GetExecutions(int? Execution_Count = default(int?), string ExecutionRunState_Code = null, string ExecutionStatus_Code = null, string ExecutionType_Code = null)
            {
                return this.EnumerateTable<Tables.Executions_Extended>(
                    procedureName: "Executions_GetExecutions",
                    arguments: ArgFactory.Executions_GetExecutions(Execution_Count: Execution_Count, ExecutionRunState_Code: ExecutionRunState_Code, ExecutionStatus_Code: ExecutionStatus_Code, ExecutionType_Code: ExecutionType_Code)
               );
            }
            /// <summary>
            /// The Task form, with the same four optional filters.
            /// </summary>
            public System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.Executions_Extended>> Executions_GetExecutionsAsync(int? Execution_Count = default(int?), string ExecutionRunState_Code = null, string ExecutionStatus_Code = null, string ExecutionType_Code = null)
            {
                return this.ExecuteTableAsync<Tables.Executions_Extended>(
                    procedureName: "Executions_GetExecutions",
                    arguments: ArgFactory.Executions_GetExecutions(Execution_Count: Execution_Count, ExecutionRunState_Code: ExecutionRunState_Code, ExecutionStatus_Code: ExecutionStatus_Code, ExecutionType_Code: ExecutionType_Code)
               );
            }
            /// <summary>
            /// Adds a leading Server_Id to the same four optional filters used by
            /// Executions_GetExecutions, and maps rows to the same Executions_Extended type.
            /// Server_Id has no default, but a null can be passed.
            /// </summary>
            public System.Collections.Generic.IEnumerable<Tables.Executions_Extended> Executions_GetExecutionsForServer(int? Server_Id, int? Execution_Count = default(int?), string ExecutionRunState_Code = null, string ExecutionStatus_Code = null, string ExecutionType_Code = null)
            {
                return this.EnumerateTable<Tables.Executions_Extended>(
                    procedureName: "Executions_GetExecutionsForServer",
                    arguments: ArgFactory.Executions_GetExecutionsForServer(Server_Id: Server_Id, Execution_Count: Execution_Count, ExecutionRunState_Code: ExecutionRunState_Code, ExecutionStatus_Code: ExecutionStatus_Code, ExecutionType_Code: ExecutionType_Code)
               );
            }
            /// <summary>
            /// The Task form of the per-server read.
            /// </summary>
            public System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.Executions_Extended>> Executions_GetExecutionsForServerAsync(int? Server_Id, int? Execution_Count = default(int?), string ExecutionRunState_Code = null, string ExecutionStatus_Code = null, string ExecutionType_Code = null)
            {
                return this.ExecuteTableAsync<Tables.Executions_Extended>(
                    procedureName: "Executions_GetExecutionsForServer",
                    arguments: ArgFactory.Executions_GetExecutionsForServer(Server_Id: Server_Id, Execution_Count: Execution_Count, ExecutionRunState_Code: ExecutionRunState_Code, ExecutionStatus_Code: ExecutionStatus_Code, ExecutionType_Code: ExecutionType_Code)
               );
            }
            /// <summary>
            /// ClusterNode_Id defaults to null and is forwarded as given.
            /// </summary>
            public System.Collections.Generic.IEnumerable<Tables.Executions_Extended> Executions_GetExecutionsToExecuteOrCancel(int? ClusterNode_Id = default(int?))
            {
                return this.EnumerateTable<Tables.Executions_Extended>(
                    procedureName: "Executions_GetExecutionsToExecuteOrCancel",
                    arguments: ArgFactory.Executions_GetExecutionsToExecuteOrCancel(ClusterNode_Id: ClusterNode_Id)
               );
            }
            /// <summary>
            /// The Task form, returning an IList of Executions_Extended.
            /// </summary>
            public System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.Executions_Extended>> Executions_GetExecutionsToExecuteOrCancelAsync(int? ClusterNode_Id = default(int?))
            {
                return this.ExecuteTableAsync<Tables.Executions_Extended>(
                    procedureName: "Executions_GetExecutionsToExecuteOrCancel",
                    arguments: ArgFactory.Executions_GetExecutionsToExecuteOrCancel(ClusterNode_Id: ClusterNode_Id)
               );
            }
            /// <summary>
            /// None of the four arguments has a default, so each must be supplied, though any may
            /// be null. The minimum level and the debug indicator are forwarded untouched, and no
            /// filtering happens in this method.
            /// </summary>
            public System.Collections.Generic.IEnumerable<Tables.ScopedExecutionLogEntries> Executions_GetLogEntries(int? Execution_Id, int? Scope_Sequence, int? Minimum_Scope_HighestLogEntry_Level, Privobex.Data.YNIndicator? IncludeDebug_Indicator)
            {
                return this.EnumerateTable<Tables.ScopedExecutionLogEntries>(
                    procedureName: "Executions_GetLogEntries",
                    arguments: ArgFactory.Executions_GetLogEntries(Execution_Id: Execution_Id, Scope_Sequence: Scope_Sequence, Minimum_Scope_HighestLogEntry_Level: Minimum_Scope_HighestLogEntry_Level, IncludeDebug_Indicator: IncludeDebug_Indicator)
               );
            }
            /// <summary>
            /// The Task form, with the same four required arguments.
            /// </summary>
            public System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.ScopedExecutionLogEntries>> Executions_GetLogEntriesAsync(int? Execution_Id, int? Scope_Sequence, int? Minimum_Scope_HighestLogEntry_Level, Privobex.Data.YNIndicator? IncludeDebug_Indicator)
            {
                return this.ExecuteTableAsync<Tables.ScopedExecutionLogEntries>(
                    procedureName: "Executions_GetLogEntries",
                    arguments: ArgFactory.Executions_GetLogEntries(Execution_Id: Execution_Id, Scope_Sequence: Scope_Sequence, Minimum_Scope_HighestLogEntry_Level: Minimum_Scope_HighestLogEntry_Level, IncludeDebug_Indicator: IncludeDebug_Indicator)
               );
            }
            /// <summary>
            /// Minimum_LogEntry_Sequence and IncludeDebug_Indicator are required positionally but
            /// nullable. The rows share the ScopedExecutionLogEntries type with
            /// Executions_GetLogEntries, so both reads map to the same class.
            /// </summary>
            public System.Collections.Generic.IEnumerable<Tables.ScopedExecutionLogEntries> Executions_GetPartialExecutionLog(int? Execution_Id, int? Minimum_LogEntry_Sequence, Privobex.Data.YNIndicator? IncludeDebug_Indicator)
            {
                return this.EnumerateTable<Tables.ScopedExecutionLogEntries>(
                    procedureName: "Executions_GetPartialExecutionLog",
                    arguments: ArgFactory.Executions_GetPartialExecutionLog(Execution_Id: Execution_Id, Minimum_LogEntry_Sequence: Minimum_LogEntry_Sequence, IncludeDebug_Indicator: IncludeDebug_Indicator)
               );
            }
            /// <summary>
            /// The Task form of the partial log read.
            /// </summary>
            public System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.ScopedExecutionLogEntries>> Executions_GetPartialExecutionLogAsync(int? Execution_Id, int? Minimum_LogEntry_Sequence, Privobex.Data.YNIndicator? IncludeDebug_Indicator)
            {
                return this.ExecuteTableAsync<Tables.ScopedExecutionLogEntries>(
                    procedureName: "Executions_GetPartialExecutionLog",
                    arguments: ArgFactory.Executions_GetPartialExecutionLog(Execution_Id: Execution_Id, Minimum_LogEntry_Sequence: Minimum_LogEntry_Sequence, IncludeDebug_Indicator: IncludeDebug_Indicator)
               );
            }
            /// <summary>
            /// Takes no arguments and returns nothing; all of its work is in the procedure.
            /// </summary>
            public void Executions_ServiceStartCleanup()
            {
                this.ExecuteNonQuery(
                    procedureName: "Executions_ServiceStartCleanup",
                    arguments: ArgFactory.Executions_ServiceStartCleanup()
               );
            }
            /// <summary>
            /// The Task form of Executions_ServiceStartCleanup.
            /// </summary>
            public System.Threading.Tasks.Task Executions_ServiceStartCleanupAsync()
            {
                return this.ExecuteNonQueryAsync(
                    procedureName: "Executions_ServiceStartCleanup",
                    arguments: ArgFactory.Executions_ServiceStartCleanup()
               );
            }
            /// <summary>
            /// Takes a single role id and one execution id; neither has a default.
            /// </summary>
            public void Executions_SetLatestOnServerRole(int? ServerRole_Id, int? LatestRemediation_Execution_Id)
            {
                this.ExecuteNonQuery(
                    procedureName: "Executions_SetLatestOnServerRole",
                    arguments: ArgFactory.Executions_SetLatestOnServerRole(ServerRole_Id: ServerRole_Id, LatestRemediation_Execution_Id: LatestRemediation_Execution_Id)
               );
            }
            /// <summary>
            /// The Task form, with the same two arguments.
            /// </summary>
            public System.Threading.Tasks.Task Executions_SetLatestOnServerRoleAsync(int? ServerRole_Id, int? LatestRemediation_Execution_Id)
            {
                return this.ExecuteNonQueryAsync(
                    procedureName: "Executions_SetLatestOnServerRole",
                    arguments: ArgFactory.Executions_SetLatestOnServerRole(ServerRole_Id: ServerRole_Id, LatestRemediation_Execution_Id: LatestRemediation_Execution_Id)
               );
            }
            /// <summary>
            /// Both execution ids default to null, so a caller can pass either one alone. The
            /// server list arrives as one CSV string and is not parsed here.
            /// </summary>
            public void Executions_SetLatestOnServers(string ServerId_Csv, int? LatestCollection_Execution_Id = default(int?), int? LatestRemediation_Execution_Id = default(int?))
            {
                this.ExecuteNonQuery(
                    procedureName: "Executions_SetLatestOnServers",
                    arguments: ArgFactory.Executions_SetLatestOnServers(ServerId_Csv: ServerId_Csv, LatestCollection_Execution_Id: LatestCollection_Execution_Id, LatestRemediation_Execution_Id: LatestRemediation_Execution_Id)
               );
            }
            /// <summary>
            /// The Task form, with the same CSV string and the same optional ids.
            /// </summary>
            public System.Threading.Tasks.Task Executions_SetLatestOnServersAsync(string ServerId_Csv, int? LatestCollection_Execution_Id = default(int?), int? LatestRemediation_Execution_Id = default(int?))
            {
                return this.ExecuteNonQueryAsync(
                    procedureName: "Executions_SetLatestOnServers",
                    arguments: ArgFactory.Executions_SetLatestOnServers(ServerId_Csv: ServerId_Csv, LatestCollection_Execution_Id: LatestCollection_Execution_Id, LatestRemediation_Execution_Id: LatestRemediation_Execution_Id)
               );
            }
            /// <summary>
            /// LastRun_Date defaults to null, and no current time is filled in here.
            /// </summary>
            public void Executions_UpdateJobState(int? Job_Id, string JobState_Code, System.DateTime? LastRun_Date = default(System.DateTime?))
            {
                this.ExecuteNonQuery(
                    procedureName: "Executions_UpdateJobState",
                    arguments: ArgFactory.Executions_UpdateJobState(Job_Id: Job_Id, JobState_Code: JobState_Code, LastRun_Date: LastRun_Date)
               );
            }
            /// <summary>
            /// The Task form of Executions_UpdateJobState.
            /// </summary>
            public System.Threading.Tasks.Task Executions_UpdateJobStateAsync(int? Job_Id, string JobState_Code, System.DateTime? LastRun_Date = default(System.DateTime?))
            {
                return this.ExecuteNonQueryAsync(
                    procedureName: "Executions_UpdateJobState",
                    arguments: ArgFactory.Executions_UpdateJobState(Job_Id: Job_Id, JobState_Code: JobState_Code, LastRun_Date: LastRun_Date)
               );
            }
            #endregion
            #region Infrastructure
            /// <summary>
            /// Takes no arguments; any error details used by the procedure are not passed from
            /// here.
            /// </summary>
            public void HandleError()
            {
                this.ExecuteNonQuery(
                    procedureName: "HandleError",
                    arguments: ArgFactory.HandleError()
               );
            }
            /// <summary>
            /// The Task form of HandleError.
            /// </summary>
            public System.Threading.Tasks.Task HandleErrorAsync()
            {
                return this.ExecuteNonQueryAsync(
                    procedureName: "HandleError",
                    arguments: ArgFactory.HandleError()
               );
            }
            /// <summary>
            /// Reads seven result sets from one procedure call into a single output object. The
            /// order of the Read calls must match the order in which the procedure returns its
            /// sets, because each Read maps whatever set the reader is on to the given row type.
            /// </summary>
            public Outputs.Infrastructure_GetInfrastructure Infrastructure_GetInfrastructure()
            {
                var args = ArgFactory.Infrastructure_GetInfrastructure();
                // The using block disposes the reader wrapper when the method returns, so every
                // set must be fully read into lists before results is returned.
                using (var reader = Execute(procedureName: "Infrastructure_GetInfrastructure", arguments: args))
                {
                    // The first set, Servers_Slim, is read in the initializer. ToList drains it
                    // before the reader is moved on, so no pending enumeration is left on a set
                    // the reader has already passed.
                    var results = new Outputs.Infrastructure_GetInfrastructure
                    {
                        Servers_Slim = Privobex.Data.StrongDataReader.Read<Tables.Servers_Slim>(reader).ToList(),
                    };
                    // Moves the underlying reader from the servers set to the environments set;
                    // each later NextResult advances the reader one set in the same way.
                    reader.Reader.NextResult();
                    results.Environments_Slim = Privobex.Data.StrongDataReader.Read<Tables.Environments_Slim>(reader).ToList();
                    reader.Reader.NextResult();
                    // Third set: server roles, again materialised with ToList before advancing.
                    results.ServerRoles_Slim = Privobex.Data.StrongDataReader.Read<Tables.ServerRoles_Slim>(reader).ToList();
                    reader.Reader.NextResult();
                    // Fourth set, EnvironmentServers, the same row type that
                    // EnvironmentServers_GetEnvironmentServers returns.
                    results.EnvironmentServers = Privobex.Data.StrongDataReader.Read<Tables.EnvironmentServers>(reader).ToList();
                    reader.Reader.NextResult();
                    results.ServerRoleServers_Slim = Privobex.Data.StrongDataReader.Read<Tables.ServerRoleServers_Slim>(reader).ToList();
                    reader.Reader.NextResult();
                    // Sixth set: role dependencies in their extended shape.
                    results.ServerRoleDependencies_Extended = Privobex.Data.StrongDataReader.Read<Tables.ServerRoleDependencies_Extended>(reader).ToList();
                    reader.Reader.NextResult();
                    // Seventh and last set read: Variables.
                    results.Variables = Privobex.Data.StrongDataReader.Read<Tables.Variables>(reader).ToList();
                    // A further NextResult after the seventh set moves the reader past Variables
                    // before results is returned and the reader is disposed.
                    reader.Reader.NextResult();
                    return results;
                }
            }
            /// <summary>
            /// Follows the same seven-set order as the blocking form. ReadAllAsync is awaited for
            /// each set and yields a complete collection, so no ToList call is needed before moving
            /// to the next set.
            /// </summary>
            public async System.Threading.Tasks.Task<Outputs.Infrastructure_GetInfrastructure> Infrastructure_GetInfrastructureAsync()
            {
                var args = ArgFactory.Infrastructure_GetInfrastructure();
                // ConfigureAwait(false) on this and every later await lets continuations run
                // without returning to the caller's synchronization context.
                using (var reader = await ExecuteAsync(procedureName: "Infrastructure_GetInfrastructure", arguments: args).ConfigureAwait(false))
                {
                    // Servers_Slim is awaited inside the object initializer, so the whole first
                    // set is read before NextResultAsync runs.
                    var results = new Outputs.Infrastructure_GetInfrastructure
                    {
                        Servers_Slim = await Privobex.Data.StrongDataReader.ReadAllAsync<Tables.Servers_Slim>(reader).ConfigureAwait(false),
                    };
                    // Each NextResultAsync is awaited before the next ReadAllAsync, so reads never
                    // overlap on the single reader.
                    await reader.Reader.NextResultAsync().ConfigureAwait(false);
                    results.Environments_Slim = await Privobex.Data.StrongDataReader.ReadAllAsync<Tables.Environments_Slim>(reader).ConfigureAwait(false);
                    await reader.Reader.NextResultAsync().ConfigureAwait(false);
                    results.ServerRoles_Slim = await Privobex.Data.StrongDataReader.ReadAllAsync<Tables.ServerRoles_Slim>(reader).ConfigureAwait(false);
                    await reader.Reader.NextResultAsync().ConfigureAwait(false);
                    results.EnvironmentServers = await Privobex.Data.StrongDataReader.ReadAllAsync<Tables.EnvironmentServers>(reader).ConfigureAwait(false);
                    await reader.Reader.NextResultAsync().ConfigureAwait(false);
                    results.ServerRoleServers_Slim = await Privobex.Data.StrongDataReader.ReadAllAsync<Tables.ServerRoleServers_Slim>(reader).ConfigureAwait(false);
                    await reader.Reader.NextResultAsync().ConfigureAwait(false);
                    results.ServerRoleDependencies_Extended = await Privobex.Data.StrongDataReader.ReadAllAsync<Tables.ServerRoleDependencies_Extended>(reader).ConfigureAwait(false);
                    await reader.Reader.NextResultAsync().ConfigureAwait(false);
                    // Variables is the seventh set here too; keep this order in step with the
                    // blocking method and the procedure.
                    results.Variables = await Privobex.Data.StrongDataReader.ReadAllAsync<Tables.Variables>(reader).ConfigureAwait(false);
                    await reader.Reader.NextResultAsync().ConfigureAwait(false);
                    // The object is returned from inside the using block, so the reader is
                    // disposed after all seven lists have been filled.
                    return results;
                }
            }
            #endregion
        }
    }
}

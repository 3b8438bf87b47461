using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privobex.Data;
using Privobex.Otter.Data.Tables;

namespace Privobex.Otter.Data
{
    public static partial class DB
    {
        /// <summary>
        /// Gets users in a specified group.
        /// </summary>
        /// <param name="Group_Name">Group name.</param>
        /// <returns>IList&lt;Inedo.Otter.Data.Tables.Users&gt;</returns>
        public static IList<Privobex.Otter.Data.Tables.Users> Users_GetUsersInGroup(string Group_Name)
        {
            // ToList copies the rows into a list, so this returns the same shape as the async
            // form, which already yields an IList.
            return Context.Default.Users_GetUsersInGroup(Group_Name).ToList();
        }

        /// <summary>
        /// Gets users in a specified group.
        /// </summary>
        /// <param name="Group_Name">Group name.</param>
        /// <returns>IList&lt;Inedo.Otter.Data.Tables.Users&gt;</returns>
        public static Task<IList<Privobex.Otter.Data.Tables.Users>> Users_GetUsersInGroupAsync(string Group_Name)
        {
            // The async form returns the context's IList directly and needs no ToList.
            return Context.Default.Users_GetUsersInGroupAsync(Group_Name);
        }

        /// <summary>
        /// Search user groups.
        /// </summary>
        /// <param name="Group_Name">Group name.</param>
        /// <param name="PerformWildcardSearch_Indicator">Indicates whether wildcard searching should be performed on string comparisons.</param>
        /// <returns>IList&lt;Inedo.Otter.Data.Tables.Groups&gt;</returns>
        public static IList<Privobex.Otter.Data.Tables.Groups> Users_SearchGroups(string Group_Name, YNIndicator? PerformWildcardSearch_Indicator)
        {
            // A null PerformWildcardSearch_Indicator is passed through as is; how the procedure
            // treats it is decided in the database.
            return Context.Default.Users_SearchGroups(Group_Name, PerformWildcardSearch_Indicator).ToList();
        }

        /// <summary>
        /// Search user groups.
        /// </summary>
        /// <param name="Group_Name">Group name.</param>
        /// <param name="PerformWildcardSearch_Indicator">Indicates whether wildcard searching should be performed on string comparisons.</param>
        /// <returns>IList&lt;Inedo.Otter.Data.Tables.Groups&gt;</returns>
        public static Task<IList<Privobex.Otter.Data.Tables.Groups>> Users_SearchGroupsAsync(string Group_Name, YNIndicator? PerformWildcardSearch_Indicator)
        {
            return Context.Default.Users_SearchGroupsAsync(Group_Name, PerformWildcardSearch_Indicator);
        }

        /// <summary>
        /// Search users.
        /// </summary>
        /// <param name="User_Name">User name.</param>
        /// <param name="Display_Name">Display name.</param>
        /// <param name="Email_Address">Email address.</param>
        /// <param name="PerformWildcardSearch_Indicator">Indicates whether wildcard searching should be performed on string comparisons.</param>
        /// <returns>IList&lt;Inedo.Otter.Data.Tables.Users&gt;</returns>
        public static IList<Privobex.Otter.Data.Tables.Users> Users_SearchUsers(string User_Name, string Display_Name, string Email_Address, YNIndicator? PerformWildcardSearch_Indicator)
        {
            // Each filter is passed through unchanged, null included, and the rows are copied into
            // a list before returning.
            return Context.Default.Users_SearchUsers(User_Name, Display_Name, Email_Address, PerformWildcardSearch_Indicator).ToList();
        }

        /// <summary>
        /// Search users.
        /// </summary>
        /// <param name="User_Name">User name.</param>
        /// <param name="Display_Name">Display name.</param>
        /// <param name="Email_Address">Email address.</param>
        /// <param name="PerformWildcardSearch_Indicator">Indicates whether wildcard searching should be performed on string comparisons.</param>
        /// <returns>IList&lt;Inedo.Otter.Data.Tables.Users&gt;</returns>
        public static Task<IList<Privobex.Otter.Data.Tables.Users>> Users_SearchUsersAsync(string User_Name, string Display_Name, string Email_Address, YNIndicator? PerformWildcardSearch_Indicator)
        {
            return Context.Default.Users_SearchUsersAsync(User_Name, Display_Name, Email_Address, PerformWildcardSearch_Indicator);
        }

        /// <summary>
        /// Set user password.
        /// </summary>
        /// <param name="User_Name">User name of user for which to set password.</param>
        /// <param name="Password_Bytes">Password bytes derived from password hashing function.</param>
        /// <param name="Salt_Bytes">Salt used in generating password.</param>
        /// <param name="ClearChangePasswordOnLogin_Indicator">Indicates whether the &quot;must change password on next login&quot; flag should be cleared.</param>
        /// <returns>None</returns>
        public static void Users_SetPassword(string User_Name, byte[] Password_Bytes, byte[] Salt_Bytes, YNIndicator? ClearChangePasswordOnLogin_Indicator = null)
        {
            // The caller hashes the password and supplies both the hash bytes and the salt. This
            // method stores whatever bytes it is given and never derives or checks them.
            Context.Default.Users_SetPassword(User_Name, Password_Bytes, Salt_Bytes, ClearChangePasswordOnLogin_Indicator);
        }

        /// <summary>
        /// Set user password.
        /// </summary>
        /// <param name="User_Name">User name of user for which to set password.</param>
        /// <param name="Password_Bytes">Password bytes derived from password hashing function.</param>
        /// <param name="Salt_Bytes">Salt used in generating password.</param>
        /// <param name="ClearChangePasswordOnLogin_Indicator">Indicates whether the &quot;must change password on next login&quot; flag should be cleared.</param>
        /// <returns>None</returns>
        public static Task Users_SetPasswordAsync(string User_Name, byte[] Password_Bytes, byte[] Salt_Bytes, YNIndicator? ClearChangePasswordOnLogin_Indicator = null)
        {
            // Same call as Users_SetPassword. The default of null for
            // ClearChangePasswordOnLogin_Indicator is also passed through.
            return Context.Default.Users_SetPasswordAsync(User_Name, Password_Bytes, Salt_Bytes, ClearChangePasswordOnLogin_Indicator);
        }

        /// <summary>
        /// Creates or updates a variable.
        /// </summary>
        /// <param name="Variable_Name">Variable_Name parameter.</param>
        /// <param name="ValueType_Code">ValueType_Code parameter.</param>
        /// <param name="Variable_Value">Variable_Value parameter.</param>
        /// <param name="Server_Id">Server_Id parameter.</param>
        /// <param name="Environment_Id">Environment_Id parameter.</param>
        /// <param name="ServerRole_Id">ServerRole_Id parameter.</param>
        /// <param name="Sensitive_Indicator">Sensitive_Indicator parameter.</param>
        /// <param name="EvaluateVariables_Indicator">EvaluateVariables_Indicator parameter.</param>
        /// <param name="Variable_Id">Identifier for an existing variable; used when updating a variable.</param>
        /// <returns>Identifier for the resource.</returns>
        public static int? Variables_CreateOrUpdateVariable(string Variable_Name, string ValueType_Code, byte[] Variable_Value, int? Server_Id = null, int? Environment_Id = null, int? ServerRole_Id = null, YNIndicator? Sensitive_Indicator = null, YNIndicator? EvaluateVariables_Indicator = null, int? Variable_Id = null)
        {
            // A null Variable_Id asks for a new variable; a value asks for an update of that
            // variable. The scope ids default to null, and the returned id is the one the
            // procedure reports.
            return Context.Default.Variables_CreateOrUpdateVariable(Variable_Name, ValueType_Code, Variable_Value, Server_Id, Environment_Id, ServerRole_Id, Sensitive_Indicator, EvaluateVariables_Indicator, Variable_Id);
        }

        /// <summary>
        /// Creates or updates a variable.
        /// </summary>
        /// <param name="Variable_Name">Variable_Name parameter.</param>
        /// <param name="ValueType_Code">ValueType_Code parameter.</param>
        /// <param name="Variable_Value">Variable_Value parameter.</param>
        /// <param name="Server_Id">Server_Id parameter.</param>
        /// <param name="Environment_Id">Environment_Id parameter.</param>
        /// <param name="ServerRole_Id">ServerRole_Id parameter.</param>
        /// <param name="Sensitive_Indicator">Sensitive_Indicator parameter.</param>
        /// <param name="EvaluateVariables_Indicator">EvaluateVariables_Indicator parameter.</param>
        /// <param name="Variable_Id">Identifier for an existing variable; used when updating a variable.</param>
        /// <returns>Identifier for the resource.</returns>
        public static Task<int?> Variables_CreateOrUpdateVariableAsync(string Variable_Name, string ValueType_Code, byte[] Variable_Value, int? Server_Id = null, int? Environment_Id = null, int? ServerRole_Id = null, YNIndicator? Sensitive_Indicator = null, YNIndicator? EvaluateVariables_Indicator = null, int? Variable_Id = null)
        {
            // Same arguments and defaults as the synchronous form, so both reach the same
            // procedure with identical values.
            return Context.Default.Variables_CreateOrUpdateVariableAsync(Variable_Name, ValueType_Code, Variable_Value, Server_Id, Environment_Id, ServerRole_Id, Sensitive_Indicator, EvaluateVariables_Indicator, Variable_Id);
        }

        /// <summary>
        /// Deletes a variable.
        /// </summary>
        /// <param name="Variable_Id">Identifier for the variable to delete.</param>
        /// <returns>None</returns>
        public static void Variables_DeleteVariable(int? Variable_Id)
        {
            // The id is nullable here only because all procedure arguments are nullable. A delete
            // normally needs a value.
            Context.Default.Variables_DeleteVariable(Variable_Id);
        }

        /// <summary>
        /// Deletes a variable.
        /// </summary>
        /// <param name="Variable_Id">Identifier for the variable to delete.</param>
        /// <returns>None</returns>
        public static Task Variables_DeleteVariableAsync(int? Variable_Id)
        {
            return Context.Default.Variables_DeleteVariableAsync(Variable_Id);
        }

        /// <summary>
        /// Gets a variable.
        /// </summary>
        /// <param name="Variable_Id">Identifier for the variable.</param>
        /// <returns>Inedo.Otter.Data.Tables.Variables</returns>
        public static Privobex.Otter.Data.Tables.Variables Variables_GetVariable(int? Variable_Id)
        {
            // Returns a single row built from the procedure's result.
            return Context.Default.Variables_GetVariable(Variable_Id);
        }

        /// <summary>
        /// Gets a variable.
        /// </summary>
        /// <param name="Variable_Id">Identifier for the variable.</param>
        /// <returns>Inedo.Otter.Data.Tables.Variables</returns>
        public static Task<Privobex.Otter.Data.Tables.Variables> Variables_GetVariableAsync(int? Variable_Id)
        {
            return Context.Default.Variables_GetVariableAsync(Variable_Id);
        }

        /// <summary>
        /// Gets all variables defined in the database.
        /// </summary>
        /// <returns>IList&lt;Inedo.Otter.Data.Tables.Variables&gt;</returns>
        public static IList<Privobex.Otter.Data.Tables.Variables> Variables_GetVariables()
        {
            // Loads every variable into memory at once, which matters when there are many rows.
            return Context.Default.Variables_GetVariables().ToList();
        }

        /// <summary>
        /// Gets all variables defined in the database.
        /// </summary>
        /// <returns>IList&lt;Inedo.Otter.Data.Tables.Variables&gt;</returns>
        public static Task<IList<Privobex.Otter.Data.Tables.Variables>> Variables_GetVariablesAsync()
        {
            return Context.Default.Variables_GetVariablesAsync();
        }

        /// <summary>
        /// Gets all variables in scope for the specified server.
        /// </summary>
        /// <param name="Server_Id">Server_Id parameter.</param>
        /// <param name="Environment_Id">Environment_Id parameter.</param>
        /// <param name="ServerRole_Id">ServerRole_Id parameter.</param>
        /// <param name="Variable_Name">Variable_Name parameter.</param>
        /// <param name="ExpandRolesAndEnvironments_Indicator">ExpandRolesAndEnvironments_Indicator parameter.</param>
        /// <param name="IncludeSystemVariables_Indicator">Indicates whether to include system-provided variables.</param>
        /// <returns>IList&lt;Inedo.Otter.Data.Tables.Variables&gt;</returns>
        public static IList<Privobex.Otter.Data.Tables.Variables> Variables_GetVariablesAccessibleFromScope(int? Server_Id = null, int? Environment_Id = null, int? ServerRole_Id = null, string Variable_Name = null, YNIndicator? ExpandRolesAndEnvironments_Indicator = null, YNIndicator? IncludeSystemVariables_Indicator = null)
        {
            // All filters are optional and default to null. How null scope ids and indicators
            // widen or narrow the result is decided by the procedure.
            return Context.Default.Variables_GetVariablesAccessibleFromScope(Server_Id, Environment_Id, ServerRole_Id, Variable_Name, ExpandRolesAndEnvironments_Indicator, IncludeSystemVariables_Indicator).ToList();
        }

        /// <summary>
        /// Gets all variables in scope for the specified server.
        /// </summary>
        /// <param name="Server_Id">Server_Id parameter.</param>
        /// <param name="Environment_Id">Environment_Id parameter.</param>
        /// <param name="ServerRole_Id">ServerRole_Id parameter.</param>
        /// <param name="Variable_Name">Variable_Name parameter.</param>
        /// <param name="ExpandRolesAndEnvironments_Indicator">ExpandRolesAndEnvironments_Indicator parameter.</param>
        /// <param name="IncludeSystemVariables_Indicator">Indicates whether to include system-provided variables.</param>
        /// <returns>IList&lt;Inedo.Otter.Data.Tables.Variables&gt;</returns>
        public static Task<IList<Privobex.Otter.Data.Tables.Variables>> Variables_GetVariablesAccessibleFromScopeAsync(int? Server_Id = null, int? Environment_Id = null, int? ServerRole_Id = null, string Variable_Name = null, YNIndicator? ExpandRolesAndEnvironments_Indicator = null, YNIndicator? IncludeSystemVariables_Indicator = null)
        {
            return Context.Default.Variables_GetVariablesAccessibleFromScopeAsync(Server_Id, Environment_Id, ServerRole_Id, Variable_Name, ExpandRolesAndEnvironments_Indicator, IncludeSystemVariables_Indicator);
        }

        /// <summary>
        /// Gets all variables in the specified scope.
        /// </summary>
        /// <param name="Server_Id">Server_Id parameter.</param>
        /// <param name="Environment_Id">Environment_Id parameter.</param>
        /// <param name="ServerRole_Id">ServerRole_Id parameter.</param>
        /// <returns>IList&lt;Inedo.Otter.Data.Tables.Variables&gt;</returns>
        public static IList<Privobex.Otter.Data.Tables.Variables> Variables_GetVariablesForScope(int? Server_Id = null, int? Environment_Id = null, int? ServerRole_Id = null)
        {
            // Unlike Variables_GetVariablesAccessibleFromScope, this takes no name filter or
            // expansion flags. It passes only the three scope ids.
            return Context.Default.Variables_GetVariablesForScope(Server_Id, Environment_Id, ServerRole_Id).ToList();
        }

        /// <summary>
        /// Gets all variables in the specified scope.
        /// </summary>
        /// <param name="Server_Id">Server_Id parameter.</param>
        /// <param name="Environment_Id">Environment_Id parameter.</param>
        /// <param name="ServerRole_Id">ServerRole_Id parameter.</param>
        /// <returns>IList&lt;Inedo.Otter.Data.Tables.Variables&gt;</returns>
        public static Task<IList<Privobex.Otter.Data.Tables.Variables>> Variables_GetVariablesForScopeAsync(int? Server_Id = null, int? Environment_Id = null, int? ServerRole_Id = null)
        {
            return Context.Default.Variables_GetVariablesForScopeAsync(Server_Id, Environment_Id, ServerRole_Id);
        }

        public sealed partial class Context : OtterDatabaseContext
        {
            /// <summary>
            /// Public parameterless constructor; keepConnection is left to the base class default.
            /// </summary>
            public Context()
            {
            }

            /// <summary>
            /// Private, so only code inside Context can ask the base class to keep its connection
            /// between calls.
            /// </summary>
            Context(bool keepConnection) : base(keepConnection)
            {
            }
            /// <summary>
            /// Creates a record of an agent connection.
            /// </summary>
            /// <param name="FromAddress_Text">IP address of the incoming connection.</param>
            /// <param name="AgentConnection_Id">Output identifier for the resource.</param>
            /// <returns>Identifier for the resource.</returns>
            public int? AgentConnections_CreateConnection(string FromAddress_Text, int? AgentConnection_Id = null)
            {
                // The trailing 1 is the zero-based position of AgentConnection_Id in the argument
                // list. That argument holds the new id, so it is read back as the scalar result.
                return ExecuteScalar<int?>(
                    "AgentConnections_CreateConnection",
                    ArgFactory.AgentConnections_CreateConnection(FromAddress_Text, AgentConnection_Id),
                    1);
            }

            /// <summary>
            /// Creates a record of an agent connection.
            /// </summary>
            /// <param name="FromAddress_Text">IP address of the incoming connection.</param>
            /// <param name="AgentConnection_Id">Output identifier for the resource.</param>
            /// <returns>Identifier for the resource.</returns>
            public Task<int?> AgentConnections_CreateConnectionAsync(string FromAddress_Text, int? AgentConnection_Id = null)
            {
                // Same position, 1, as the synchronous form; the two must change together if the
                // argument order changes.
                return ExecuteScalarAsync<int?>(
                    "AgentConnections_CreateConnection",
                    ArgFactory.AgentConnections_CreateConnection(FromAddress_Text, AgentConnection_Id),
                    1);
            }
            /// <summary>
            /// Deactivates all agent connections.
            /// </summary>
            /// <returns>None</returns>
            public void AgentConnections_DeactivateAll()
            {
                // Takes no arguments, so every connection row is affected at once.
                ExecuteNonQuery(
                    "AgentConnections_DeactivateAll",
                    ArgFactory.AgentConnections_DeactivateAll());
            }

            /// <summary>
            /// Deactivates all agent connections.
            /// </summary>
            /// <returns>None</returns>
            public Task AgentConnections_DeactivateAllAsync()
            {
                return ExecuteNonQueryAsync(
                    "AgentConnections_DeactivateAll",
                    ArgFactory.AgentConnections_DeactivateAll());
            }
            /// <summary>
            /// Deletes an agent connection.
            /// </summary>
            /// <param name="AgentConnection_Id">Connection identifier.</param>
            /// <returns>None</returns>
            public void AgentConnections_DeleteConnection(int? AgentConnection_Id)
            {
                // Removes a single row. Deactivating every row is done by
                // AgentConnections_DeactivateAll instead.
                ExecuteNonQuery(
                    "AgentConnections_DeleteConnection",
                    ArgFactory.AgentConnections_DeleteConnection(AgentConnection_Id));
            }

            /// <summary>
            /// Deletes an agent connection.
            /// </summary>
            /// <param name="AgentConnection_Id">Connection identifier.</param>
            /// <returns>None</returns>
            public Task AgentConnections_DeleteConnectionAsync(int? AgentConnection_Id)
            {
                return ExecuteNonQueryAsync(
                    "AgentConnections_DeleteConnection",
                    ArgFactory.AgentConnections_DeleteConnection(AgentConnection_Id));
            }
            /// <summary>
            /// Returns the last 50 (default) agent connections.
            /// </summary>
            /// <param name="Max_Count">Maximum number of rows to return.</param>
            /// <returns>IEnumerable&lt;Inedo.Otter.Data.Tables.AgentConnections&gt;</returns>
            public IEnumerable<Privobex.Otter.Data.Tables.AgentConnections> AgentConnections_GetConnections(int? Max_Count = null)
            {
                // The synchronous list calls use EnumerateTable, while the async ones use
                // ExecuteTableAsync and return an IList.
                return EnumerateTable<Privobex.Otter.Data.Tables.AgentConnections>(
                    "AgentConnections_GetConnections",
                    ArgFactory.AgentConnections_GetConnections(Max_Count));
            }

            /// <summary>
            /// Returns the last 50 (default) agent connections.
            /// </summary>
            /// <param name="Max_Count">Maximum number of rows to return.</param>
            /// <returns>IList&lt;Inedo.Otter.Data.Tables.AgentConnections&gt;</returns>
            public Task<IList<Privobex.Otter.Data.Tables.AgentConnections>> AgentConnections_GetConnectionsAsync(int? Max_Count = null)
            {
                // A null Max_Count leaves the row limit to the procedure; per the summary that
                // limit is 50.
                return ExecuteTableAsync<Privobex.Otter.Data.Tables.AgentConnections>(
                    "AgentConnections_GetConnections",
                    ArgFactory.AgentConnections_GetConnections(Max_Count));
            }
            /// <summary>
            /// Updates an agent connection.
            /// </summary>
            /// <param name="AgentConnection_Id">Connection identifier.</param>
            /// <param name="Disconnected_Date">The date/time the connection was closed.</param>
            /// <param name="ConnectionStatus_Code">The last known status of the connection.</param>
            /// <param name="Details_Text">Any additional details about the connection.</param>
            /// <returns>None</returns>
            public void AgentConnections_UpdateConnection(int? AgentConnection_Id, DateTime? Disconnected_Date, string ConnectionStatus_Code, string Details_Text)
            {
                // Any of the three values may be null; whether null leaves a column unchanged is
                // up to the procedure.
                ExecuteNonQuery(
                    "AgentConnections_UpdateConnection",
                    ArgFactory.AgentConnections_UpdateConnection(AgentConnection_Id, Disconnected_Date, ConnectionStatus_Code, Details_Text));
            }

            /// <summary>
            /// Updates an agent connection.
            /// </summary>
            /// <param name="AgentConnection_Id">Connection identifier.</param>
            /// <param name="Disconnected_Date">The date/time the connection was closed.</param>
            /// <param name="ConnectionStatus_Code">The last known status of the connection.</param>
            /// <param name="Details_Text">Any additional details about the connection.</param>
            /// <returns>None</returns>
            public Task AgentConnections_UpdateConnectionAsync(int? AgentConnection_Id, DateTime? Disconnected_Date, string ConnectionStatus_Code, string Details_Text)
            {
                return ExecuteNonQueryAsync(
                    "AgentConnections_UpdateConnection",
                    ArgFactory.AgentConnections_UpdateConnection(AgentConnection_Id, Disconnected_Date, ConnectionStatus_Code, Details_Text));
            }
            /// <summary>
            /// Creates or updates an API key.
            /// </summary>
            /// <param name="ApiKey_Text">API key.</param>
            /// <param name="ApiKey_Description">API key description.</param>
            /// <param name="ApiKey_Configuration">API key configuration.</param>
            /// <param name="ApiKey_Id">Existing API Key Identifier. Will be updated if set, otherwise created.</param>
            /// <returns>Identifier for the resource.</returns>
            public int? ApiKeys_CreateOrUpdateApiKey(string ApiKey_Text, string ApiKey_Description, string ApiKey_Configuration, int? ApiKey_Id = null)
            {
                // The 3 points at ApiKey_Id, the fourth argument, so the created or updated id is
                // what comes back.
                return ExecuteScalar<int?>(
                    "ApiKeys_CreateOrUpdateApiKey",
                    ArgFactory.ApiKeys_CreateOrUpdateApiKey(ApiKey_Text, ApiKey_Description, ApiKey_Configuration, ApiKey_Id),
                    3);
            }

            /// <summary>
            /// Creates or updates an API key.
            /// </summary>
            /// <param name="ApiKey_Text">API key.</param>
            /// <param name="ApiKey_Description">API key description.</param>
            /// <param name="ApiKey_Configuration">API key configuration.</param>
            /// <param name="ApiKey_Id">Existing API Key Identifier. Will be updated if set, otherwise created.</param>
            /// <returns>Identifier for the resource.</returns>
            public Task<int?> ApiKeys_CreateOrUpdateApiKeyAsync(string ApiKey_Text, string ApiKey_Description, string ApiKey_Configuration, int? ApiKey_Id = null)
            {
                // Same position, 3, as the synchronous form.
                return ExecuteScalarAsync<int?>(
                    "ApiKeys_CreateOrUpdateApiKey",
                    ArgFactory.ApiKeys_CreateOrUpdateApiKey(ApiKey_Text, ApiKey_Description, ApiKey_Configuration, ApiKey_Id),
                    3);
            }
            /// <summary>
            /// Deletes an API key.
            /// </summary>
            /// <param name="ApiKey_Id">API key identifier.</param>
            /// <returns>None</returns>
            public void ApiKeys_DeleteApiKey(int? ApiKey_Id)
            {
                // Deletes by id only; a key cannot be deleted by its text here.
                ExecuteNonQuery(
                    "ApiKeys_DeleteApiKey",
                    ArgFactory.ApiKeys_DeleteApiKey(ApiKey_Id));
            }

            /// <summary>
            /// Deletes an API key.
            /// </summary>
            /// <param name="ApiKey_Id">API key identifier.</param>
            /// <returns>None</returns>
            public Task ApiKeys_DeleteApiKeyAsync(int? ApiKey_Id)
            {
                return ExecuteNonQueryAsync(
                    "ApiKeys_DeleteApiKey",
                    ArgFactory.ApiKeys_DeleteApiKey(ApiKey_Id));
            }
            /// <summary>
            /// Gets a single access log entry.
            /// </summary>
            /// <param name="ApiKeyAccessLog_Id">API access log identifier.</param>
            /// <returns>Inedo.Otter.Data.Tables.ApiKeyAccessLogs</returns>
            public Privobex.Otter.Data.Tables.ApiKeyAccessLogs ApiKeys_GetAccessLog(int? ApiKeyAccessLog_Id)
            {
                // ExecuteRow yields one access log row for the given id.
                return ExecuteRow<Privobex.Otter.Data.Tables.ApiKeyAccessLogs>(
                    "ApiKeys_GetAccessLog",
                    ArgFactory.ApiKeys_GetAccessLog(ApiKeyAccessLog_Id));
            }

            /// <summary>
            /// Gets a single access log entry.
            /// </summary>
            /// <param name="ApiKeyAccessLog_Id">API access log identifier.</param>
            /// <returns>Inedo.Otter.Data.Tables.ApiKeyAccessLogs</returns>
            public Task<Privobex.Otter.Data.Tables.ApiKeyAccessLogs> ApiKeys_GetAccessLogAsync(int? ApiKeyAccessLog_Id)
            {
                return ExecuteRowAsync<Privobex.Otter.Data.Tables.ApiKeyAccessLogs>(
                    "ApiKeys_GetAccessLog",
                    ArgFactory.ApiKeys_GetAccessLog(ApiKeyAccessLog_Id));
            }
            /// <summary>
            /// Gets access log entries.
            /// </summary>
            /// <param name="ApiKey_Id">API key identifier.</param>
            /// <param name="Log_Count">Limits the number of resulting log entries.</param>
            /// <returns>IEnumerable&lt;Inedo.Otter.Data.Tables.ApiKeyAccessLogs&gt;</returns>
            public IEnumerable<Privobex.Otter.Data.Tables.ApiKeyAccessLogs> ApiKeys_GetAccessLogs(int? ApiKey_Id, int? Log_Count)
            {
                // ApiKey_Id selects the key and Log_Count caps how many entries come back.
                return EnumerateTable<Privobex.Otter.Data.Tables.ApiKeyAccessLogs>(
                    "ApiKeys_GetAccessLogs",
                    ArgFactory.ApiKeys_GetAccessLogs(ApiKey_Id, Log_Count));
            }

            /// <summary>
            /// Gets access log entries.
            /// </summary>
            /// <param name="ApiKey_Id">API key identifier.</param>
            /// <param name="Log_Count">Limits the number of resulting log entries.</param>
            /// <returns>IList&lt;Inedo.Otter.Data.Tables.ApiKeyAccessLogs&gt;</returns>
            public Task<IList<Privobex.Otter.Data.Tables.ApiKeyAccessLogs>> ApiKeys_GetAccessLogsAsync(int? ApiKey_Id, int? Log_Count)
            {
                return ExecuteTableAsync<Privobex.Otter.Data.Tables.ApiKeyAccessLogs>(
                    "ApiKeys_GetAccessLogs",
                    ArgFactory.ApiKeys_GetAccessLogs(ApiKey_Id, Log_Count));
            }
            /// <summary>
            /// Gets an API key, or null if none exists with the given identifier.
            /// </summary>
            /// <param name="ApiKey_Id">API key identifier.</param>
            /// <returns>Inedo.Otter.Data.Tables.ApiKeys</returns>
            public Privobex.Otter.Data.Tables.ApiKeys ApiKeys_GetApiKey(int? ApiKey_Id)
            {
                // Per the summary, a missing id gives null, so callers must check for null before
                // use.
                return ExecuteRow<Privobex.Otter.Data.Tables.ApiKeys>(
                    "ApiKeys_GetApiKey",
                    ArgFactory.ApiKeys_GetApiKey(ApiKey_Id));
            }

            /// <summary>
            /// Gets an API key, or null if none exists with the given identifier.
            /// </summary>
            /// <param name="ApiKey_Id">API key identifier.</param>
            /// <returns>Inedo.Otter.Data.Tables.ApiKeys</returns>
            public Task<Privobex.Otter.Data.Tables.ApiKeys> ApiKeys_GetApiKeyAsync(int? ApiKey_Id)
            {
                return ExecuteRowAsync<Privobex.Otter.Data.Tables.ApiKeys>(
                    "ApiKeys_GetApiKey",
                    ArgFactory.ApiKeys_GetApiKey(ApiKey_Id));
            }
            /// <summary>
            /// Gets an API key by name, or null if none exists with the given name.
            /// </summary>
            /// <param name="ApiKey_Text">API key.</param>
            /// <returns>Inedo.Otter.Data.Tables.ApiKeys</returns>
            public Privobex.Otter.Data.Tables.ApiKeys ApiKeys_GetApiKeyByName(string ApiKey_Text)
            {
                // Looks the key up by its text value rather than its id, and likewise returns null
                // when nothing matches.
                return ExecuteRow<Privobex.Otter.Data.Tables.ApiKeys>(
                    "ApiKeys_GetApiKeyByName",
                    ArgFactory.ApiKeys_GetApiKeyByName(ApiKey_Text));
            }

            /// <summary>
            /// Gets an API key by name, or null if none exists with the given name.
            /// </summary>
            /// <param name="ApiKey_Text">API key.</param>
            /// <returns>Inedo.Otter.Data.Tables.ApiKeys</returns>
            public Task<Privobex.Otter.Data.Tables.ApiKeys> ApiKeys_GetApiKeyByNameAsync(string ApiKey_Text)
            {
                return ExecuteRowAsync<Privobex.Otter.Data.Tables.ApiKeys>(
                    "ApiKeys_GetApiKeyByName",
                    ArgFactory.ApiKeys_GetApiKeyByName(ApiKey_Text));
            }
            /// <summary>
            /// Gets all API keys.
            /// </summary>
            /// <returns>IEnumerable&lt;Inedo.Otter.Data.Tables.ApiKeys&gt;</returns>
            public IEnumerable<Privobex.Otter.Data.Tables.ApiKeys> ApiKeys_GetApiKeys()
            {
                return EnumerateTable<Privobex.Otter.Data.Tables.ApiKeys>(
                    "ApiKeys_GetApiKeys",
                    ArgFactory.ApiKeys_GetApiKeys());
            }

            /// <summary>
            /// Gets all API keys.
            /// </summary>
            /// <returns>IList&lt;Inedo.Otter.Data.Tables.ApiKeys&gt;</returns>
            public Task<IList<Privobex.Otter.Data.Tables.ApiKeys>> ApiKeys_GetApiKeysAsync()
            {
                return ExecuteTableAsync<Privobex.Otter.Data.Tables.ApiKeys>(
                    "ApiKeys_GetApiKeys",
                    ArgFactory.ApiKeys_GetApiKeys());
            }
            /// <summary>
            /// Logs an API key request.
            /// </summary>
            /// <param name="ApiKey_Text">API key string.</param>
            /// <param name="Request_Date">Request date/time.</param>
            /// <param name="Request_Url">Request URL.</param>
            /// <param name="Request_Method">Request method.</param>
            /// <param name="Request_Ip_Address">Request IP address.</param>
            /// <param name="Response_StatusCode">Response status code.</param>
            /// <param name="Request_Body">Request body.</param>
            /// <param name="Response_Body">Response body.</param>
            /// <returns>None</returns>
            public void ApiKeys_LogRequest(string ApiKey_Text, DateTime? Request_Date, string Request_Url, string Request_Method, string Request_Ip_Address, int? Response_StatusCode, byte[] Request_Body, byte[] Response_Body)
            {
                // The request and response bodies are raw bytes and are passed through unchanged.
                // Request_Date is supplied by the caller, not taken from the database clock.
                ExecuteNonQuery(
                    "ApiKeys_LogRequest",
                    ArgFactory.ApiKeys_LogRequest(ApiKey_Text, Request_Date, Request_Url, Request_Method, Request_Ip_Address, Response_StatusCode, Request_Body, Response_Body));
            }

            /// <summary>
            /// Logs an API key request.
            /// </summary>
            /// <param name="ApiKey_Text">API key string.</param>
            /// <param name="Request_Date">Request date/time.</param>
            /// <param name="Request_Url">Request URL.</param>
            /// <param name="Request_Method">Request method.</param>
            /// <param name="Request_Ip_Address">Request IP address.</param>
            /// <param name="Response_StatusCode">Response status code.</param>
            /// <param name="Request_Body">Request body.</param>
            /// <param name="Response_Body">Response body.</param>
            /// <returns>None</returns>
            public Task ApiKeys_LogRequestAsync(string ApiKey_Text, DateTime? Request_Date, string Request_Url, string Request_Method, string Request_Ip_Address, int? Response_StatusCode, byte[] Request_Body, byte[] Response_Body)
            {
                return ExecuteNonQueryAsync(
                    "ApiKeys_LogRequest",
                    ArgFactory.ApiKeys_LogRequest(ApiKey_Text, Request_Date, Request_Url, Request_Method, Request_Ip_Address, Response_StatusCode, Request_Body, Response_Body));
            }
            /// <summary>
            /// Checks whether or not a node should become a primary node.
            /// </summary>
            /// <param name="Node_Name">Node_Name parameter.</param>
            /// <param name="NodeType_Code">NodeType_Code parameter.</param>
            /// <param name="FailOver_Minutes">Any existing node that hasn't recorded a heart-beat in this period of time will be considered failed.</param>
            /// <param name="Primary_Indicator">Primary_Indicator parameter.</param>
            /// <returns>Not currently used.</returns>
            public YNIndicator? ClusterNodes_CheckPrimary(string Node_Name, string NodeType_Code, int? FailOver_Minutes, YNIndicator? Primary_Indicator = null)
            {
                // The 3 points at Primary_Indicator, the fourth argument, so its value is read
                // back as the YNIndicator? result. Per the summary, that result is not currently
                // used.
                return ExecuteScalar<YNIndicator?>(
                    "ClusterNodes_CheckPrimary",
                    ArgFactory.ClusterNodes_CheckPrimary(Node_Name, NodeType_Code, FailOver_Minutes, Primary_Indicator),
                    3);
            }

            /// <summary>
            /// Checks whether or not a node should become a primary node.
            /// </summary>
            /// <param name="Node_Name">Node_Name parameter.</param>
            /// <param name="NodeType_Code">NodeType_Code parameter.</param>
            /// <param name="FailOver_Minutes">Any existing node that hasn't recorded a heart-beat in this period of time will be considered failed.</param>
            /// <param name="Primary_Indicator">Primary_Indicator parameter.</param>
            /// <returns>Not currently used.</returns>
            public Task<YNIndicator?> ClusterNodes_CheckPrimaryAsync(string Node_Name, string NodeType_Code, int? FailOver_Minutes, YNIndicator? Primary_Indicator = null)
            {
                // Same position, 3, as the synchronous form.
                return ExecuteScalarAsync<YNIndicator?>(
                    "ClusterNodes_CheckPrimary",
                    ArgFactory.ClusterNodes_CheckPrimary(Node_Name, NodeType_Code, FailOver_Minutes, Primary_Indicator),
                    3);
            }
            /// <summary>
            /// Creates or updates a cluster node.
            /// </summary>
            /// <param name="Node_Name">Node_Name parameter.</param>
            /// <param name="NodeType_Code">NodeType_Code parameter.</param>
            /// <param name="Node_Configuration">Node_Configuration parameter.</param>
            /// <param name="ClusterNode_Id">ClusterNode_Id parameter.</param>
            /// <returns>Identifier for the resource.</returns>
            public int? ClusterNodes_CreateOrUpdate(string Node_Name, string NodeType_Code, string Node_Configuration, int? ClusterNode_Id = null)
            {
                // The 3 points at ClusterNode_Id, so the node's id is returned whether it was
                // created or updated.
                return ExecuteScalar<int?>(
                    "ClusterNodes_CreateOrUpdate",
                    ArgFactory.ClusterNodes_CreateOrUpdate(Node_Name, NodeType_Code, Node_Configuration, ClusterNode_Id),
                    3);
            }

            /// <summary>
            /// Creates or updates a cluster node.
            /// </summary>
            /// <param name="Node_Name">Node_Name parameter.</param>
            /// <param name="NodeType_Code">NodeType_Code parameter.</param>
            /// <param name="Node_Configuration">Node_Configuration parameter.</param>
            /// <param name="ClusterNode_Id">ClusterNode_Id parameter.</param>
            /// <returns>Identifier for the resource.</returns>
            public Task<int?> ClusterNodes_CreateOrUpdateAsync(string Node_Name, string NodeType_Code, string Node_Configuration, int? ClusterNode_Id = null)
            {
                return ExecuteScalarAsync<int?>(
                    "ClusterNodes_CreateOrUpdate",
                    ArgFactory.ClusterNodes_CreateOrUpdate(Node_Name, NodeType_Code, Node_Configuration, ClusterNode_Id),
                    3);
            }
            /// <summary>
            /// Deletes a node.
            /// </summary>
            /// <param name="Node_Name">Node_Name parameter.</param>
            /// <param name="NodeType_Code">NodeType_Code parameter.</param>
            /// <returns>None</returns>
            public void ClusterNodes_DeleteNode(string Node_Name, string NodeType_Code)
            {
                // A node is found by name and type together, not by id.
                ExecuteNonQuery(
                    "ClusterNodes_DeleteNode",
                    ArgFactory.ClusterNodes_DeleteNode(Node_Name, NodeType_Code));
            }

            /// <summary>
            /// Deletes a node.
            /// </summary>
            /// <param name="Node_Name">Node_Name parameter.</param>
            /// <param name="NodeType_Code">NodeType_Code parameter.</param>
            /// <returns>None</returns>
            public Task ClusterNodes_DeleteNodeAsync(string Node_Name, string NodeType_Code)
            {
                return ExecuteNonQueryAsync(
                    "ClusterNodes_DeleteNode",
                    ArgFactory.ClusterNodes_DeleteNode(Node_Name, NodeType_Code));
            }
            /// <summary>
            /// Gets all cluster nodes.
            /// </summary>
            /// <returns>IEnumerable&lt;Inedo.Otter.Data.Tables.ClusterNodes&gt;</returns>
            public IEnumerable<Privobex.Otter.Data.Tables.ClusterNodes> ClusterNodes_GetNodes()
            {
                return EnumerateTable<Privobex.Otter.Data.Tables.ClusterNodes>(
                    "ClusterNodes_GetNodes",
                    ArgFactory.ClusterNodes_GetNodes());
            }

            /// <summary>
            /// Gets all cluster nodes.
            /// </summary>
            /// <returns>IList&lt;Inedo.Otter.Data.Tables.ClusterNodes&gt;</returns>
            public Task<IList<Privobex.Otter.Data.Tables.ClusterNodes>> ClusterNodes_GetNodesAsync()
            {
                return ExecuteTableAsync<Privobex.Otter.Data.Tables.ClusterNodes>(
                    "ClusterNodes_GetNodes",
                    ArgFactory.ClusterNodes_GetNodes());
            }
            /// <summary>
            /// Reassign pending and executing jobs from dead nodes to the primary node.
            /// </summary>
            /// <returns>None</returns>
            public void ClusterNodes_ReassignStaleJobs()
            {
                // Takes no arguments, so which nodes count as dead is decided in the database. Per
                // the summary, the primary node receives the reassigned jobs.
                ExecuteNonQuery(
                    "ClusterNodes_ReassignStaleJobs",
                    ArgFactory.ClusterNodes_ReassignStaleJobs());
            }

            /// <summary>
            /// Reassign pending and executing jobs from dead nodes to the primary node.
            /// </summary>
            /// <returns>None</returns>
            public Task ClusterNodes_ReassignStaleJobsAsync()
            {
                return ExecuteNonQueryAsync(
                    "ClusterNodes_ReassignStaleJobs",
                    ArgFactory.ClusterNodes_ReassignStaleJobs());
            }
            /// <summary>
            /// Sets the IsStale flag on nodes.
            /// </summary>
            /// <param name="OldestLiveTime_Date">Nodes with a heart beat value less than this value will be set to stale.</param>
            /// <returns>None</returns>
            public void ClusterNodes_SetStale(DateTime? OldestLiveTime_Date)
            {
                // Per the parameter doc, a heart-beat earlier than OldestLiveTime_Date marks the
                // node stale. For example, with a time of 12:00, a node last seen at 11:55 becomes
                // stale.
                ExecuteNonQuery(
                    "ClusterNodes_SetStale",
                    ArgFactory.ClusterNodes_SetStale(OldestLiveTime_Date));
            }

            /// <summary>
            /// Sets the IsStale flag on nodes.
            /// </summary>
            /// <param name="OldestLiveTime_Date">Nodes with a heart beat value less than this value will be set to stale.</param>
            /// <returns>None</returns>
            public Task ClusterNodes_SetStaleAsync(DateTime? OldestLiveTime_Date)
            {
                return ExecuteNonQueryAsync(
                    "ClusterNodes_SetStale",
                    ArgFactory.ClusterNodes_SetStale(OldestLiveTime_Date));
            }
            /// <summary>
            /// Gets a configuration value, setting its value if it does not already exist.
            /// </summary>
            /// <param name="Key_Name">Unique identifier for the configuration value.</param>
            /// <param name="Value_Text">Value to set if the configuration value does not already exist.</param>
            /// <returns>Actual configuration value registered under the specified key.</returns>
            public string Configuration_GetOrAddValue(string Key_Name, string Value_Text)
            {
                // The 1 points at Value_Text, so the value stored under the key is returned. This
                // may be an earlier value rather than the one passed in.
                return ExecuteScalar<string>(
                    "Configuration_GetOrAddValue",
                    ArgFactory.Configuration_GetOrAddValue(Key_Name, Value_Text),
                    1);
            }

            /// <summary>
            /// Gets a configuration value, setting its value if it does not already exist.
            /// </summary>
            /// <param name="Key_Name">Unique identifier for the configuration value.</param>
            /// <param name="Value_Text">Value to set if the configuration value does not already exist.</param>
            /// <returns>Actual configuration value registered under the specified key.</returns>
            public Task<string> Configuration_GetOrAddValueAsync(string Key_Name, string Value_Text)
            {
                return ExecuteScalarAsync<string>(
                    "Configuration_GetOrAddValue",
                    ArgFactory.Configuration_GetOrAddValue(Key_Name, Value_Text),
                    1);
            }
            /// <summary>
            /// Gets a configuration value.
            /// </summary>
            /// <param name="Key_Name">Unique identifier for the configuration value.</param>
            /// <returns>Inedo.Otter.Data.Tables.Configuration</returns>
            public Privobex.Otter.Data.Tables.Configuration Configuration_GetValue(string Key_Name)
            {
                // Returns a row rather than the bare string, unlike Configuration_GetOrAddValue.
                return ExecuteRow<Privobex.Otter.Data.Tables.Configuration>(
                    "Configuration_GetValue",
                    ArgFactory.Configuration_GetValue(Key_Name));
            }

            /// <summary>
            /// Gets a configuration value.
            /// </summary>
            /// <param name="Key_Name">Unique identifier for the configuration value.</param>
            /// <returns>Inedo.Otter.Data.Tables.Configuration</returns>
            public Task<Privobex.Otter.Data.Tables.Configuration> Configuration_GetValueAsync(string Key_Name)
            {
                return ExecuteRowAsync<Privobex.Otter.Data.Tables.Configuration>(
                    "Configuration_GetValue",
                    ArgFactory.Configuration_GetValue(Key_Name));
            }
            /// <summary>
            /// Gets all configuration values.
            /// </summary>
            /// <returns>IEnumerable&lt;Inedo.Otter.Data.Tables.Configuration&gt;</returns>
            public IEnumerable<Privobex.Otter.Data.Tables.Configuration> Configuration_GetValues()
            {
                return EnumerateTable<Privobex.Otter.Data.Tables.Configuration>(
                    "Configuration_GetValues",
                    ArgFactory.Configuration_GetValues());
            }

            /// <summary>
            /// Gets all configuration values.
            /// </summary>
            /// <returns>IList&lt;Inedo.Otter.Data.Tables.Configuration&gt;</returns>
            public Task<IList<Privobex.Otter.Data.Tables.Configuration>> Configuration_GetValuesAsync()
            {
                return ExecuteTableAsync<Privobex.Otter.Data.Tables.Configuration>(
                    "Configuration_GetValues",
                    ArgFactory.Configuration_GetValues());
            }
            /// <summary>
            /// Sets a configuration value.
            /// </summary>
            /// <param name="Key_Name">Unique identifier for the configuration value.</param>
            /// <param name="Value_Text">Value to set.</param>
            /// <returns>None</returns>
            public void Configuration_SetValue(string Key_Name, string Value_Text)
            {
                // Overwrites unconditionally, unlike Configuration_GetOrAddValue, which keeps an
                // existing value.
                ExecuteNonQuery(
                    "Configuration_SetValue",
                    ArgFactory.Configuration_SetValue(Key_Name, Value_Text));
            }

            /// <summary>
            /// Sets a configuration value.
            /// </summary>
            /// <param name="Key_Name">Unique identifier for the configuration value.</param>
            /// <param name="Value_Text">Value to set.</param>
            /// <returns>None</returns>
            public Task Configuration_SetValueAsync(string Key_Name, string Value_Text)
            {
                return ExecuteNonQueryAsync(
                    "Configuration_SetValue",
                    ArgFactory.Configuration_SetValue(Key_Name, Value_Text));
            }
            /// <summary>
            /// Creates or updates a credential.
            /// </summary>
            public int? Credentials_CreateOrUpdateCredential(string Credential_Name, int? Environment_Id, string LegacyResourceCredentialType_Name, string Configuration_Xml, YNIndicator? AllowFunctionAccess_Indicator, int? Credential_Id = null)
            {
                // The 5 points at Credential_Id, the sixth argument, so the credential's id is
                // returned.
                return ExecuteScalar<int?>(
                    "Credentials_CreateOrUpdateCredential",
                    ArgFactory.Credentials_CreateOrUpdateCredential(Credential_Name, Environment_Id, LegacyResourceCredentialType_Name, Configuration_Xml, AllowFunctionAccess_Indicator, Credential_Id),
                    5);
            }

            /// <summary>
            /// Creates or updates a credential.
            /// </summary>
            public Task<int?> Credentials_CreateOrUpdateCredentialAsync(string Credential_Name, int? Environment_Id, string LegacyResourceCredentialType_Name, string Configuration_Xml, YNIndicator? AllowFunctionAccess_Indicator, int? Credential_Id = null)
            {
                return ExecuteScalarAsync<int?>(
                    "Credentials_CreateOrUpdateCredential",
                    ArgFactory.Credentials_CreateOrUpdateCredential(Credential_Name, Environment_Id, LegacyResourceCredentialType_Name, Configuration_Xml, AllowFunctionAccess_Indicator, Credential_Id),
                    5);
            }
            /// <summary>
            /// Deletes a Credential.
            /// </summary>
            /// <returns>Inedo.Otter.Data.Tables.Credentials_Extended</returns>
            public Privobex.Otter.Data.Tables.Credentials_Extended Credentials_DeleteCredential(int? Credential_Id)
            {
                // The delete returns a Credentials_Extended row through ExecuteRow rather than
                // nothing.
                return ExecuteRow<Privobex.Otter.Data.Tables.Credentials_Extended>(
                    "Credentials_DeleteCredential",
                    ArgFactory.Credentials_DeleteCredential(Credential_Id));
            }

            /// <summary>
            /// Deletes a Credential.
            /// </summary>
            /// <returns>Inedo.Otter.Data.Tables.Credentials_Extended</returns>
            public Task<Privobex.Otter.Data.Tables.Credentials_Extended> Credentials_DeleteCredentialAsync(int? Credential_Id)
            {
                return ExecuteRowAsync<Privobex.Otter.Data.Tables.Credentials_Extended>(
                    "Credentials_DeleteCredential",
                    ArgFactory.Credentials_DeleteCredential(Credential_Id));
            }
            /// <summary>
            /// Gets a specific credential.
            /// </summary>
            /// <returns>Inedo.Otter.Data.Tables.Credentials_Extended</returns>
            public Privobex.Otter.Data.Tables.Credentials_Extended Credentials_GetCredential(int? Credential_Id)
            {
                return ExecuteRow<Privobex.Otter.Data.Tables.Credentials_Extended>(
                    "Credentials_GetCredential",
                    ArgFactory.Credentials_GetCredential(Credential_Id));
            }

            /// <summary>
            /// Gets a specific credential.
            /// </summary>
            /// <returns>Inedo.Otter.Data.Tables.Credentials_Extended</returns>
            public Task<Privobex.Otter.Data.Tables.Credentials_Extended> Credentials_GetCredentialAsync(int? Credential_Id)
            {
                return ExecuteRowAsync<Privobex.Otter.Data.Tables.Credentials_Extended>(
                    "Credentials_GetCredential",
                    ArgFactory.Credentials_GetCredential(Credential_Id));
            }
            /// <summary>
            /// Gets a specific credential by name.
            /// </summary>
            /// <returns>Inedo.Otter.Data.Tables.Credentials_Extended</returns>
            public Privobex.Otter.Data.Tables.Credentials_Extended Credentials_GetCredentialByName(string LegacyResourceCredentialType_Name, string Credential_Name)
            {
                // A credential is found by type name and credential name together.
                return ExecuteRow<Privobex.Otter.Data.Tables.Credentials_Extended>(
                    "Credentials_GetCredentialByName",
                    ArgFactory.Credentials_GetCredentialByName(LegacyResourceCredentialType_Name, Credential_Name));
            }

            /// <summary>
            /// Gets a specific credential by name.
            /// </summary>
            /// <returns>Inedo.Otter.Data.Tables.Credentials_Extended</returns>
            public Task<Privobex.Otter.Data.Tables.Credentials_Extended> Credentials_GetCredentialByNameAsync(string LegacyResourceCredentialType_Name, string Credential_Name)
            {
                return ExecuteRowAsync<Privobex.Otter.Data.Tables.Credentials_Extended>(
                    "Credentials_GetCredentialByName",
                    ArgFactory.Credentials_GetCredentialByName(LegacyResourceCredentialType_Name, Credential_Name));
            }
            /// <summary>
            /// Gets all credentials.
            /// </summary>
            /// <returns>IEnumerable&lt;Inedo.Otter.Data.Tables.Credentials_Extended&gt;</returns>
            public IEnumerable<Privobex.Otter.Data.Tables.Credentials_Extended> Credentials_GetCredentials()
            {
                return EnumerateTable<Privobex.Otter.Data.Tables.Credentials_Extended>(
                    "Credentials_GetCredentials",
                    ArgFactory.Credentials_GetCredentials());
            }

            /// <summary>
            /// Gets all credentials.
            /// </summary>
            /// <returns>IList&lt;Inedo.Otter.Data.Tables.Credentials_Extended&gt;</returns>
            public Task<IList<Privobex.Otter.Data.Tables.Credentials_Extended>> Credentials_GetCredentialsAsync()
            {
                return ExecuteTableAsync<Privobex.Otter.Data.Tables.Credentials_Extended>(
                    "Credentials_GetCredentials",
                    ArgFactory.Credentials_GetCredentials());
            }
            /// <summary>
            /// Deletes an Inedo.Otter.Data.Tables entity.
            /// </summary>
            /// <returns>None</returns>
            public void DemoServerConfigurations_DeleteConfigurations(string Server_Name = null, string ServerConfigurationType_Name = null, string ServerConfigurationKey_Name = null)
            {
                // Every filter defaults to null; which rows a null filter matches is decided by
                // the procedure.
                ExecuteNonQuery(
                    "DemoServerConfigurations_DeleteConfigurations",
                    ArgFactory.DemoServerConfigurations_DeleteConfigurations(Server_Name, ServerConfigurationType_Name, ServerConfigurationKey_Name));
            }

            /// <summary>
            /// Deletes an Inedo.Otter.Data.Tables entity.
            /// </summary>
            /// <returns>None</returns>
            public Task DemoServerConfigurations_DeleteConfigurationsAsync(string Server_Name = null, string ServerConfigurationType_Name = null, string ServerConfigurationKey_Name = null)
            {
                return ExecuteNonQueryAsync(
                    "DemoServerConfigurations_DeleteConfigurations",
                    ArgFactory.DemoServerConfigurations_DeleteConfigurations(Server_Name, ServerConfigurationType_Name, ServerConfigurationKey_Name));
            }
            /// <summary>
            /// Gets an Inedo.Otter.Data.Tables entity.
            /// </summary>
            /// <returns>IEnumerable&lt;Inedo.Otter.Data.Tables.DemoServerConfigurations&gt;</returns>
            public IEnumerable<Privobex.Otter.Data.Tables.DemoServerConfigurations> DemoServerConfigurations_GetConfigurations(string Server_Name = null, string ServerConfigurationType_Name = null, string ServerConfigurationKey_Name = null)
            {
                return EnumerateTable<Privobex.Otter.Data.Tables.DemoServerConfigurations>(
                    "DemoServerConfigurations_GetConfigurations",
                    ArgFactory.DemoServerConfigurations_GetConfigurations(Server_Name, ServerConfigurationType_Name, ServerConfigurationKey_Name));
            }

            /// <summary>
            /// Gets an Inedo.Otter.Data.Tables entity.
            /// </summary>
            /// <returns>IList&lt;Inedo.Otter.Data.Tables.DemoServerConfigurations&gt;</returns>
            public Task<IList<Privobex.Otter.Data.Tables.DemoServerConfigurations>> DemoServerConfigurations_GetConfigurationsAsync(string Server_Name = null, string ServerConfigurationType_Name = null, string ServerConfigurationKey_Name = null)
            {
                return ExecuteTableAsync<Privobex.Otter.Data.Tables.DemoServerConfigurations>(
                    "DemoServerConfigurations_GetConfigurations",
                    ArgFactory.DemoServerConfigurations_GetConfigurations(Server_Name, ServerConfigurationType_Name, ServerConfigurationKey_Name));
            }
            /// <summary>
            /// Sets a server configuration.
            /// </summary>
            /// <returns>None</returns>
            public void DemoServerConfigurations_SetConfiguration(string Server_Name, string ServerConfigurationType_Name, string ServerConfigurationKey_Name, string ServerConfiguration_Configuration)
            {
                // All four values are required; the three names identify the entry and the last is
                // stored as its configuration.
                ExecuteNonQuery(
                    "DemoServerConfigurations_SetConfiguration",
                    ArgFactory.DemoServerConfigurations_SetConfiguration(Server_Name, ServerConfigurationType_Name, ServerConfigurationKey_Name, ServerConfiguration_Configuration));
            }

            /// <summary>
            /// Sets a server configuration.
            /// </summary>
            /// <returns>None</returns>
            public Task DemoServerConfigurations_SetConfigurationAsync(string Server_Name, string ServerConfigurationType_Name, string ServerConfigurationKey_Name, string ServerConfiguration_Configuration)
            {
                return ExecuteNonQueryAsync(
                    "DemoServerConfigurations_SetConfiguration",
                    ArgFactory.DemoServerConfigurations_SetConfiguration(Server_Name, ServerConfigurationType_Name, ServerConfigurationKey_Name, ServerConfiguration_Configuration));
            }
            /// <summary>
            /// Creates or updates an environment.
            /// </summary>
            /// <param name="Environment_Name">Environment name.</param>
            /// <param name="ServerIds_Csv">CSV string of server IDs.</param>
            /// <param name="Parent_Environment_Id">Parent of this environment.</param>
            /// <param name="Environment_Id">Environment identifier. Will be updated if set; otherwise created.</param>
            /// <returns>Identifier for the resource.</returns>
            public int? Environments_CreateOrUpdateEnvironment(string Environment_Name, string ServerIds_Csv, int? Parent_Environment_Id, int? Environment_Id = null)
            {
                // The 3 points at Environment_Id, so the environment's id is returned.
                // ServerIds_Csv is one comma-separated string, not a list.
                return ExecuteScalar<int?>(
                    "Environments_CreateOrUpdateEnvironment",
                    ArgFactory.Environments_CreateOrUpdateEnvironment(Environment_Name, ServerIds_Csv, Parent_Environment_Id, Environment_Id),
                    3);
            }
        }
    }
}

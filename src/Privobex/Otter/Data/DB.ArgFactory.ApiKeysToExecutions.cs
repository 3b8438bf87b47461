/*
 * Builds the argument arrays for database calls made through DB.Context. Each static method in the
 * private ArgFactory class takes typed C# arguments and returns a GenericDbParameter array with
 * one entry per argument, in declaration order. Every entry is named with an "@" prefix and,
 * except the one table argument, tagged with a DbType, a size of -1 and a direction. Methods with
 * no arguments return PrivobexLib.EmptyArray instead. Nothing here opens a connection or checks
 * values: nulls, zeros and negative numbers pass straight into the parameters, and the entries
 * marked InputOutput are the ones through which a value can come back after the command runs.
 * Because ArgFactory is private and nested in Context, only code inside Context can call these
 * methods.
 */
using System;
using System.Data;
#nullable enable
namespace Privobex.Otter.Data
{
#pragma warning disable
    public static partial class DB
    {
        public sealed partial class Context : Privobex.Otter.Data.OtterDatabaseContext
        {
            private static partial class ArgFactory
            {
                /// <summary>Deletes an API key.</summary>
                public static Privobex.Data.GenericDbParameter[] ApiKeys_DeleteApiKey(int? ApiKey_Id)
                {
                    // A null ApiKey_Id is not rejected here; it goes into the Int32 Input
                    // parameter as is.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@ApiKey_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, ApiKey_Id)
                    };
                }
                /// <summary>Gets the log for an API key.</summary>
                public static Privobex.Data.GenericDbParameter[] ApiKeys_GetAccessLog(int? ApiKeyAccessLog_Id)
                {
                    // The single argument is ApiKeyAccessLog_Id, not an ApiKey_Id, so a key's id
                    // passed here would be sent under the wrong name; ApiKeys_GetAccessLogs is the
                    // method keyed by @ApiKey_Id.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@ApiKeyAccessLog_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, ApiKeyAccessLog_Id)
                    };
                }
                /// <summary>Gets a list of api key logs for a specific API key.</summary>
                public static Privobex.Data.GenericDbParameter[] ApiKeys_GetAccessLogs(int? ApiKey_Id, int? Log_Count)
                {
                    // Both arguments become Int32 Input entries in the order ApiKey_Id, Log_Count.
                    // For example, (7, 50) yields @ApiKey_Id=7 and @Log_Count=50. No limit is
                    // applied to Log_Count, so null, zero or negative counts reach the database
                    // unchanged.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@ApiKey_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, ApiKey_Id),
                        new Privobex.Data.GenericDbParameter("@Log_Count", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Log_Count)
                    };
                }
                /// <summary>Gets an API key.</summary>
                public static Privobex.Data.GenericDbParameter[] ApiKeys_GetApiKey(int? ApiKey_Id)
                {
                    // Builds exactly the same one-entry array as ApiKeys_DeleteApiKey, and the two
                    // differ only in name. A change to how an API key id is sent therefore has to
                    // be made in both.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@ApiKey_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, ApiKey_Id)
                    };
                }
                /// <summary>Gets an API key.</summary>
                public static Privobex.Data.GenericDbParameter[] ApiKeys_GetApiKeyByName(string ApiKey_Text)
                {
                    // Despite the ByName suffix, the value sent is ApiKey_Text under @ApiKey_Text.
                    // It is typed AnsiString, the non-Unicode string DbType, which is the same
                    // type ApiKeys_LogRequest uses for the key text.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@ApiKey_Text", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, ApiKey_Text)
                    };
                }
                /// <summary>Gets a list of all API keys.</summary>
                public static Privobex.Data.GenericDbParameter[] ApiKeys_GetApiKeys()
                {
                    // Takes no arguments, so it returns the PrivobexLib.EmptyArray result rather
                    // than building an array.
                    return global::Privobex.PrivobexLib.EmptyArray<Privobex.Data.GenericDbParameter>();
                }
                /// <summary>Logs an API request.</summary>
                public static Privobex.Data.GenericDbParameter[] ApiKeys_LogRequest(
                  string ApiKey_Text,
                  DateTime? Request_Date,
                  string Request_Url,
                  string Request_Method,
                  string Request_Ip_Address,
                  int? Response_StatusCode,
                  byte[] Request_Body,
                  byte[] Response_Body
                )
                {
                    // Builds eight Input entries in argument order. The key, URL, method and IP
                    // address go as AnsiString, the bodies as Binary byte arrays, the date as
                    // DateTime and the status code as Int32. For example, a GET answered with 404
                    // gives @Request_Method "GET" and @Response_StatusCode 404. Null bodies are
                    // passed as null, not replaced with empty arrays.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@ApiKey_Text", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, ApiKey_Text),
                        new Privobex.Data.GenericDbParameter("@Request_Date", System.Data.DbType.DateTime, -1, System.Data.ParameterDirection.Input, Request_Date),
                        new Privobex.Data.GenericDbParameter("@Request_Url", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Request_Url),
                        new Privobex.Data.GenericDbParameter("@Request_Method", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Request_Method),
                        new Privobex.Data.GenericDbParameter("@Request_Ip_Address", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Request_Ip_Address),
                        new Privobex.Data.GenericDbParameter("@Response_StatusCode", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Response_StatusCode),
                        new Privobex.Data.GenericDbParameter("@Request_Body", System.Data.DbType.Binary, -1, System.Data.ParameterDirection.Input, Request_Body),
                        new Privobex.Data.GenericDbParameter("@Response_Body", System.Data.DbType.Binary, -1, System.Data.ParameterDirection.Input, Response_Body)
                    };
                }
                /// <summary>
                /// Node_Name is sent as a Unicode String, while NodeType_Code is a fixed-length
                /// ANSI code. Primary_Indicator defaults to null and is the only InputOutput entry,
                /// so a caller can leave it out and read the result back from the fourth entry
                /// after the call.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ClusterNodes_CheckPrimary(
                  string Node_Name,
                  string NodeType_Code,
                  int? FailOver_Minutes,
                  Privobex.Data.YNIndicator? Primary_Indicator = default
                )
                {
                    // FailOver_Minutes is passed as a plain Int32. For example, 5 becomes
                    // @FailOver_Minutes=5, with no conversion to seconds or a TimeSpan.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Node_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Node_Name),
                        new Privobex.Data.GenericDbParameter("@NodeType_Code", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, NodeType_Code),
                        new Privobex.Data.GenericDbParameter("@FailOver_Minutes", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, FailOver_Minutes),
                        new Privobex.Data.GenericDbParameter("@Primary_Indicator", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.InputOutput, Primary_Indicator)
                    };
                }
                /// <summary>
                /// ClusterNode_Id is optional and defaults to null. It is InputOutput, so a value
                /// can come back through the fourth entry after the call.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ClusterNodes_CreateOrUpdate(
                  string Node_Name,
                  string NodeType_Code,
                  string Node_Configuration,
                  int? ClusterNode_Id = default
                )
                {
                    // Node_Configuration is a string sent with DbType.Xml. This method does not
                    // parse or check it.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Node_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Node_Name),
                        new Privobex.Data.GenericDbParameter("@NodeType_Code", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, NodeType_Code),
                        new Privobex.Data.GenericDbParameter("@Node_Configuration", System.Data.DbType.Xml, -1, System.Data.ParameterDirection.Input, Node_Configuration),
                        new Privobex.Data.GenericDbParameter("@ClusterNode_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.InputOutput, ClusterNode_Id)
                    };
                }
                /// <summary>
                /// Identifies a node by the pair of name and type code rather than by
                /// ClusterNode_Id. Those two fields use the same DbTypes as in
                /// ClusterNodes_CreateOrUpdate and ClusterNodes_CheckPrimary.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ClusterNodes_DeleteNode(
                  string Node_Name,
                  string NodeType_Code
                )
                {
                    // Both entries are Input, so nothing comes back through this array.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Node_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Node_Name),
                        new Privobex.Data.GenericDbParameter("@NodeType_Code", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, NodeType_Code)
                    };
                }
                /// <summary>
                /// Takes no arguments, so the shared helper's empty array is returned.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ClusterNodes_GetNodes()
                {
                    return global::Privobex.PrivobexLib.EmptyArray<Privobex.Data.GenericDbParameter>();
                }
                /// <summary>
                /// Argument-free as well. No cutoff is passed here, unlike ClusterNodes_SetStale,
                /// which takes one DateTime.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ClusterNodes_ReassignStaleJobs()
                {
                    return global::Privobex.PrivobexLib.EmptyArray<Privobex.Data.GenericDbParameter>();
                }
                /// <summary>
                /// Takes a single DateTime cutoff; for example, DateTime.UtcNow.AddMinutes(-5)
                /// sends a moment five minutes earlier. The value's Kind is not normalized here, so
                /// local and UTC times go through as given.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ClusterNodes_SetStale(DateTime? OldestLiveTime_Date)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@OldestLiveTime_Date", System.Data.DbType.DateTime, -1, System.Data.ParameterDirection.Input, OldestLiveTime_Date)
                    };
                }
                /// <summary>Gets the current value of a key from the configuration table if it exists; otherwise, sets it to an initial value and returns that.</summary>
                public static Privobex.Data.GenericDbParameter[] Configuration_GetOrAddValue(string Key_Name, string Value_Text)
                {
                    // Value_Text is InputOutput: it carries the initial value in and is the entry
                    // from which the resulting value can be read back afterwards. Key_Name is
                    // AnsiString while Value_Text is a Unicode String, the same pairing
                    // Configuration_SetValue uses.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Key_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Key_Name),
                        new Privobex.Data.GenericDbParameter("@Value_Text", System.Data.DbType.String, -1, System.Data.ParameterDirection.InputOutput, Value_Text)
                    };
                }
                /// <summary>Gets the value for a configuration key.</summary>
                public static Privobex.Data.GenericDbParameter[] Configuration_GetValue(string Key_Name)
                {
                    // Only the key is sent, as Input. No entry here is an output, so this array
                    // cannot carry the value back.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Key_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Key_Name)
                    };
                }
                /// <summary>Gets all values in the Configuration table.</summary>
                public static Privobex.Data.GenericDbParameter[] Configuration_GetValues()
                {
                    // Takes no arguments and returns PrivobexLib.EmptyArray.
                    return global::Privobex.PrivobexLib.EmptyArray<Privobex.Data.GenericDbParameter>();
                }
                /// <summary>Sets the value for a configuration key.</summary>
                public static Privobex.Data.GenericDbParameter[] Configuration_SetValue(string Key_Name, string Value_Text)
                {
                    // Uses the same two names and DbTypes as Configuration_GetOrAddValue, but
                    // @Value_Text is Input only. For example, ("Theme", "dark") yields @Key_Name
                    // "Theme" as AnsiString and @Value_Text "dark" as String.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Key_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Key_Name),
                        new Privobex.Data.GenericDbParameter("@Value_Text", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Value_Text)
                    };
                }
                /// <summary>Updates a specific credential or creates a new one if the Credential_Id is not specified.</summary>
                public static Privobex.Data.GenericDbParameter[] Credentials_CreateOrUpdateCredential(
                  string Credential_Name,
                  int? Environment_Id,
                  string LegacyResourceCredentialType_Name,
                  string Configuration_Xml,
                  Privobex.Data.YNIndicator? AllowFunctionAccess_Indicator,
                  int? Credential_Id = default
                )
                {
                    // Builds six entries. Credential_Id defaults to null and is the only
                    // InputOutput one, placed last. AllowFunctionAccess_Indicator is a nullable
                    // YNIndicator handed over as is under a fixed-length ANSI type, so turning it
                    // into a character is left to GenericDbParameter. Configuration_Xml is typed
                    // Xml and is not checked here.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Credential_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Credential_Name),
                        new Privobex.Data.GenericDbParameter("@Environment_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Environment_Id),
                        new Privobex.Data.GenericDbParameter("@LegacyResourceCredentialType_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, LegacyResourceCredentialType_Name),
                        new Privobex.Data.GenericDbParameter("@Configuration_Xml", System.Data.DbType.Xml, -1, System.Data.ParameterDirection.Input, Configuration_Xml),
                        new Privobex.Data.GenericDbParameter("@AllowFunctionAccess_Indicator", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, AllowFunctionAccess_Indicator),
                        new Privobex.Data.GenericDbParameter("@Credential_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.InputOutput, Credential_Id)
                    };
                }
                /// <summary>Deletes a credential.</summary>
                public static Privobex.Data.GenericDbParameter[] Credentials_DeleteCredential(int? Credential_Id)
                {
                    // Builds the same single Int32 entry as Credentials_GetCredential; only the
                    // method name tells them apart.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Credential_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Credential_Id)
                    };
                }
                /// <summary>Gets a credential.</summary>
                public static Privobex.Data.GenericDbParameter[] Credentials_GetCredential(int? Credential_Id)
                {
                    // A null Credential_Id is passed through unchanged.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Credential_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Credential_Id)
                    };
                }
                /// <summary>Gets a credential by name.</summary>
                public static Privobex.Data.GenericDbParameter[] Credentials_GetCredentialByName(string LegacyResourceCredentialType_Name, string Credential_Name)
                {
                    // The argument order is type name first, then credential name, and swapping
                    // them still compiles because both are strings. Both are sent as a Unicode
                    // String. Credentials_CreateOrUpdateCredential sends
                    // LegacyResourceCredentialType_Name as AnsiString, so a change to that field's
                    // type in one method does not carry over to the other.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@LegacyResourceCredentialType_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, LegacyResourceCredentialType_Name),
                        new Privobex.Data.GenericDbParameter("@Credential_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Credential_Name)
                    };
                }
                /// <summary>Gets a list of all credentials</summary>
                public static Privobex.Data.GenericDbParameter[] Credentials_GetCredentials()
                {
                    // Takes no arguments and returns PrivobexLib.EmptyArray.
                    return global::Privobex.PrivobexLib.EmptyArray<Privobex.Data.GenericDbParameter>();
                }
                /// <summary>If server_name, serverconfigurationtype_name, and/or serverconfigurationkey_name are not specified (null), all applicable values are deleted. e.g., if all null/unspecified, all keys will be deleted. If only the server_name is specified, all keys on that server would be deleted. If server_name and serverconfigurationtype_name and serverconfigurationkey are specified, only that key (if it exists) would be deleted.</summary>
                public static Privobex.Data.GenericDbParameter[] DemoServerConfigurations_DeleteConfigurations(string Server_Name = default, string ServerConfigurationType_Name = default, string ServerConfigurationKey_Name = default)
                {
                    // All three arguments default to null, and each is always included as a
                    // Unicode String Input. A call with no arguments therefore yields three
                    // null-valued entries; no argument is required at this level.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Server_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Server_Name),
                        new Privobex.Data.GenericDbParameter("@ServerConfigurationType_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, ServerConfigurationType_Name),
                        new Privobex.Data.GenericDbParameter("@ServerConfigurationKey_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, ServerConfigurationKey_Name)
                    };
                }
                /// <summary>If server_name, serverconfigurationtype_name, and/or serverconfigurationkey_name are not specified (null), all applicable values are retrieved. e.g., if all null/unspecified, all keys would be returned.</summary>
                public static Privobex.Data.GenericDbParameter[] DemoServerConfigurations_GetConfigurations(string Server_Name = default, string ServerConfigurationType_Name = default, string ServerConfigurationKey_Name = default)
                {
                    // Has the same three-entry shape as
                    // DemoServerConfigurations_DeleteConfigurations. For example, passing only
                    // Server_Name "web01" gives @Server_Name "web01" and nulls for the type and
                    // key names.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Server_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Server_Name),
                        new Privobex.Data.GenericDbParameter("@ServerConfigurationType_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, ServerConfigurationType_Name),
                        new Privobex.Data.GenericDbParameter("@ServerConfigurationKey_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, ServerConfigurationKey_Name)
                    };
                }
                /// <summary>Inserts a server configuration or updates if the key already exists</summary>
                public static Privobex.Data.GenericDbParameter[] DemoServerConfigurations_SetConfiguration(string Server_Name, string ServerConfigurationType_Name, string ServerConfigurationKey_Name, string ServerConfiguration_Configuration)
                {
                    // Unlike the get and delete methods, none of the four arguments has a default
                    // here. The three names are Unicode String, and the configuration text is
                    // typed Xml.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Server_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Server_Name),
                        new Privobex.Data.GenericDbParameter("@ServerConfigurationType_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, ServerConfigurationType_Name),
                        new Privobex.Data.GenericDbParameter("@ServerConfigurationKey_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, ServerConfigurationKey_Name),
                        new Privobex.Data.GenericDbParameter("@ServerConfiguration_Configuration", System.Data.DbType.Xml, -1, System.Data.ParameterDirection.Input, ServerConfiguration_Configuration)
                    };
                }
                /// <summary>
                /// The server ids arrive as the single AnsiString ServerIds_Csv and are not split,
                /// parsed or checked here.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Environments_CreateOrUpdateEnvironment(string Environment_Name, string ServerIds_Csv, int? Parent_Environment_Id, int? Environment_Id = default)
                {
                    // Parent_Environment_Id is a plain Input that may be null. Environment_Id,
                    // last and optional, is the InputOutput entry.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Environment_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Environment_Name),
                        new Privobex.Data.GenericDbParameter("@ServerIds_Csv", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, ServerIds_Csv),
                        new Privobex.Data.GenericDbParameter("@Parent_Environment_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Parent_Environment_Id),
                        new Privobex.Data.GenericDbParameter("@Environment_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.InputOutput, Environment_Id)
                    };
                }
                /// <summary>
                /// Sends only the id, as Input; a null id is not rejected here.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Environments_DeleteEnvironment(int? Environment_Id)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Environment_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Environment_Id)
                    };
                }
                /// <summary>
                /// Both lookup keys are optional, and both entries are included in every call. A
                /// call with neither gives two nulls, a call with both sends both, and this method
                /// does not choose between them.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Environments_GetEnvironment(
                  int? Environment_Id = default,
                  string Environment_Name = default
                )
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Environment_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Environment_Id),
                        new Privobex.Data.GenericDbParameter("@Environment_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Environment_Name)
                    };
                }
                /// <summary>
                /// Takes no arguments and returns PrivobexLib.EmptyArray.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Environments_GetEnvironments()
                {
                    return global::Privobex.PrivobexLib.EmptyArray<Privobex.Data.GenericDbParameter>();
                }
                public static Privobex.Data.GenericDbParameter[] Environments_GetEnvironmentsForContext(
                  int? Server_Id = default,
                  int? ServerRole_Id = default
                )
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Server_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Server_Id),
                        new Privobex.Data.GenericDbParameter("@ServerRole_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, ServerRole_Id)
                    };
                }
                /// <summary>
                /// Takes no arguments and returns PrivobexLib.EmptyArray.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] EnvironmentServers_GetEnvironmentServers()
                {
                    return global::Privobex.PrivobexLib.EmptyArray<Privobex.Data.GenericDbParameter>();
                }
                /// <summary>Enters an exclusive lock on the specified token.</summary>
                public static Privobex.Data.GenericDbParameter[] ExclusiveLocks_EnterLock(string Token_Name, int? Execution_Id, int? Lock_Sequence = default)
                {
                    // Lock_Sequence is optional and InputOutput, which makes this the only lock
                    // method here through which a sequence can come back;
                    // ExclusiveLocks_ReleaseLock and ExclusiveLocks_TryAcquireLock take it as
                    // Input. For example, ("deploy", 42) yields @Token_Name "deploy" (AnsiString),
                    // @Execution_Id 42 and a null @Lock_Sequence.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Token_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Token_Name),
                        new Privobex.Data.GenericDbParameter("@Execution_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Execution_Id),
                        new Privobex.Data.GenericDbParameter("@Lock_Sequence", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.InputOutput, Lock_Sequence)
                    };
                }
                /// <summary>Releases an exclusive lock against the specified token if the lock is currently placed by the specified sequence.</summary>
                public static Privobex.Data.GenericDbParameter[] ExclusiveLocks_ReleaseLock(string Token_Name, int? Lock_Sequence)
                {
                    // No execution id is sent here, only the token and sequence pair, both as
                    // Input.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Token_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Token_Name),
                        new Privobex.Data.GenericDbParameter("@Lock_Sequence", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Lock_Sequence)
                    };
                }
                /// <summary>Attempts to acquire an exclusive lock on the specified token if the lock is currently placed by the specified sequence.</summary>
                public static Privobex.Data.GenericDbParameter[] ExclusiveLocks_TryAcquireLock(string Token_Name, int? Lock_Sequence, Privobex.Data.YNIndicator? Acquired_Indicator = default)
                {
                    // Acquired_Indicator defaults to null and is InputOutput, so the result can be
                    // read back from the third entry. It uses the same fixed-length ANSI type as
                    // the other YNIndicator values in this class.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Token_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Token_Name),
                        new Privobex.Data.GenericDbParameter("@Lock_Sequence", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Lock_Sequence),
                        new Privobex.Data.GenericDbParameter("@Acquired_Indicator", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.InputOutput, Acquired_Indicator)
                    };
                }
                /// <summary>Adds servers to a specific job execution.</summary>
                public static Privobex.Data.GenericDbParameter[] Executions_AddJobServers(int? Execution_Id, string ServerId_Csv)
                {
                    // ServerId_Csv (singular Server, unlike ServerIds_Csv in
                    // Environments_CreateOrUpdateEnvironment) is a single AnsiString passed on
                    // unparsed.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Execution_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Execution_Id),
                        new Privobex.Data.GenericDbParameter("@ServerId_Csv", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, ServerId_Csv)
                    };
                }
                /// <summary>Adds multiple log entries to a log scope.</summary>
                public static Privobex.Data.GenericDbParameter[] Executions_AddLogEntries(
                  int? Execution_Id,
                  int? Scope_Sequence,
                  System.Collections.Generic.IEnumerable<TableTypes.ScopedExecutionLogEntry> LogEntries_Table,
                  int? Start_Sequence
                )
                {
                    // The table argument is the only entry built with the two-argument
                    // GenericDbParameter constructor. It takes the ScopedExecutionLogEntry
                    // sequence itself, with no DbType, size or direction given here, and this
                    // method does not enumerate it. It sits third, between Scope_Sequence and
                    // Start_Sequence, following the argument order.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Execution_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Execution_Id),
                        new Privobex.Data.GenericDbParameter("@Scope_Sequence", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Scope_Sequence),
                        new Privobex.Data.GenericDbParameter("@LogEntries_Table", LogEntries_Table),
                        new Privobex.Data.GenericDbParameter("@Start_Sequence", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Start_Sequence)
                    };
                }
                /// <summary>Adds a log entry to a log scope.</summary>
                public static Privobex.Data.GenericDbParameter[] Executions_AddLogEntry(
                  int? Execution_Id,
                  int? Scope_Sequence,
                  int? LogEntry_Level,
                  byte[] LogEntry_Text,
                  DateTime? LogEntry_Date,
                  int? LogEntry_Sequence = default
                )
                {
                    // LogEntry_Text is a byte array sent as Binary, not a string.
                    // LogEntry_Sequence is optional but Input only, unlike Scope_Sequence in
                    // Executions_CreateLogScope, so nothing comes back through it. LogEntry_Level
                    // is a raw Int32 with no range check.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Execution_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Execution_Id),
                        new Privobex.Data.GenericDbParameter("@Scope_Sequence", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Scope_Sequence),
                        new Privobex.Data.GenericDbParameter("@LogEntry_Level", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, LogEntry_Level),
                        new Privobex.Data.GenericDbParameter("@LogEntry_Text", System.Data.DbType.Binary, -1, System.Data.ParameterDirection.Input, LogEntry_Text),
                        new Privobex.Data.GenericDbParameter("@LogEntry_Date", System.Data.DbType.DateTime, -1, System.Data.ParameterDirection.Input, LogEntry_Date),
                        new Privobex.Data.GenericDbParameter("@LogEntry_Sequence", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, LogEntry_Sequence)
                    };
                }
                /// <summary>
                /// Sends only the execution id, with no start date, unlike
                /// Executions_CreateExecution and Executions_CreateLogScope.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Executions_BeginExecution(int? Execution_Id)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Execution_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Execution_Id)
                    };
                }
                /// <summary>
                /// The user name goes as a Unicode String, the same type as CreatedBy_User_Name in
                /// Executions_CreateExecution.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Executions_CancelExecution(int? Execution_Id, string CanceledBy_User_Name)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Execution_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Execution_Id),
                        new Privobex.Data.GenericDbParameter("@CanceledBy_User_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, CanceledBy_User_Name)
                    };
                }
                /// <summary>Marks an execution as complete.</summary>
                public static Privobex.Data.GenericDbParameter[] Executions_CompleteExecution(int? Execution_Id, DateTime? End_Date = default, string ExecutionStatus_Code = default)
                {
                    // End_Date and ExecutionStatus_Code default to null, so (15) sends
                    // @Execution_Id 15 with a null end date and status. The status code is
                    // fixed-length ANSI, like the other code arguments.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Execution_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Execution_Id),
                        new Privobex.Data.GenericDbParameter("@End_Date", System.Data.DbType.DateTime, -1, System.Data.ParameterDirection.Input, End_Date),
                        new Privobex.Data.GenericDbParameter("@ExecutionStatus_Code", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, ExecutionStatus_Code)
                    };
                }
                /// <summary>Marks a log scope as complete.</summary>
                public static Privobex.Data.GenericDbParameter[] Executions_CompleteLogScope(int? Execution_Id, int? Scope_Sequence, DateTime? End_Date, int? HighestLogEntry_Level = default, Privobex.Data.YNIndicator? SetHighest_Indicator = default)
                {
                    // Builds five entries. End_Date is required in the signature, while
                    // HighestLogEntry_Level and SetHighest_Indicator default to null. All are
                    // Input, so no scope state comes back through this array.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Execution_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Execution_Id),
                        new Privobex.Data.GenericDbParameter("@Scope_Sequence", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Scope_Sequence),
                        new Privobex.Data.GenericDbParameter("@End_Date", System.Data.DbType.DateTime, -1, System.Data.ParameterDirection.Input, End_Date),
                        new Privobex.Data.GenericDbParameter("@HighestLogEntry_Level", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, HighestLogEntry_Level),
                        new Privobex.Data.GenericDbParameter("@SetHighest_Indicator", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, SetHighest_Indicator)
                    };
                }
                /// <summary>Creates an execution.</summary>
                public static Privobex.Data.GenericDbParameter[] Executions_CreateExecution(
                  string ExecutionType_Code,
                  DateTime? Start_Date = default,
                  string ExecutionRunState_Code = default,
                  string ExecutionType_Name = default,
                  string Execution_Configuration = default,
                  int? Job_Id = default,
                  int? Server_Id = default,
                  Privobex.Data.YNIndicator? AssignClusterNode_Indicator = default,
                  string CreatedBy_User_Name = default,
                  int? Execution_Id = default
                )
                {
                    // Only ExecutionType_Code is required. The other nine arguments default to
                    // null but still get an entry, so the array always has ten. For example, a
                    // call with a type code and Job_Id 9 yields ten entries, eight of them null.
                    // Codes are fixed-length ANSI, ExecutionType_Name is variable ANSI, the user
                    // name is Unicode and Execution_Configuration is Xml. Execution_Id, last, is
                    // the only InputOutput entry.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@ExecutionType_Code", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, ExecutionType_Code),
                        new Privobex.Data.GenericDbParameter("@Start_Date", System.Data.DbType.DateTime, -1, System.Data.ParameterDirection.Input, Start_Date),
                        new Privobex.Data.GenericDbParameter("@ExecutionRunState_Code", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, ExecutionRunState_Code),
                        new Privobex.Data.GenericDbParameter("@ExecutionType_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, ExecutionType_Name),
                        new Privobex.Data.GenericDbParameter("@Execution_Configuration", System.Data.DbType.Xml, -1, System.Data.ParameterDirection.Input, Execution_Configuration),
                        new Privobex.Data.GenericDbParameter("@Job_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Job_Id),
                        new Privobex.Data.GenericDbParameter("@Server_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Server_Id),
                        new Privobex.Data.GenericDbParameter("@AssignClusterNode_Indicator", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, AssignClusterNode_Indicator),
                        new Privobex.Data.GenericDbParameter("@CreatedBy_User_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, CreatedBy_User_Name),
                        new Privobex.Data.GenericDbParameter("@Execution_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.InputOutput, Execution_Id)
                    };
                }
                /// <summary>Creates a log scope.</summary>
                public static Privobex.Data.GenericDbParameter[] Executions_CreateLogScope(int? Execution_Id, byte[] Scope_Name, int? Parent_Scope_Sequence, DateTime? Start_Date, int? Scope_Sequence = default)
                {
                    // Scope_Name is a byte array sent as Binary. Parent_Scope_Sequence is a plain
                    // Input that may be null. Scope_Sequence, optional and last, is InputOutput,
                    // the only entry in this class through which a scope sequence can come back;
                    // Executions_AddLogEntry, Executions_AddLogEntries and
                    // Executions_CompleteLogScope take a Scope_Sequence as Input.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Execution_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Execution_Id),
                        new Privobex.Data.GenericDbParameter("@Scope_Name", System.Data.DbType.Binary, -1, System.Data.ParameterDirection.Input, Scope_Name),
                        new Privobex.Data.GenericDbParameter("@Parent_Scope_Sequence", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Parent_Scope_Sequence),
                        new Privobex.Data.GenericDbParameter("@Start_Date", System.Data.DbType.DateTime, -1, System.Data.ParameterDirection.Input, Start_Date),
                        new Privobex.Data.GenericDbParameter("@Scope_Sequence", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.InputOutput, Scope_Sequence)
                    };
                }
                /// <summary>
                /// Sends only the execution id, as Input.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Executions_DeleteExecution(int? Execution_Id)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Execution_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Execution_Id)
                    };
                }
                /// <summary>
                /// Builds the same one-entry array as Executions_DeleteExecution.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Executions_GetExecution(int? Execution_Id)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Execution_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Execution_Id)
                    };
                }
                /// <summary>Gets the log scopes for an execution.</summary>
                public static Privobex.Data.GenericDbParameter[] Executions_GetExecutionLogScopes(int? Execution_Id)
                {
                    // Executions_GetExecution and Executions_DeleteExecution build the same
                    // one-entry array; the three methods differ only in name.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Execution_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Execution_Id)
                    };
                }
                /// <summary>Gets a list of the most recent executions.</summary>
                public static Privobex.Data.GenericDbParameter[] Executions_GetExecutions(
                  int? Execution_Count = default,
                  string ExecutionRunState_Code = default,
                  string ExecutionStatus_Code = default,
                  string ExecutionType_Code = default
                )
                {
                    // All four filters are optional. For example, (Execution_Count: 20) sends 20
                    // and three null codes. The codes are fixed-length ANSI, and Execution_Count
                    // is not bounded here, so null, zero or negative counts go through unchanged.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Execution_Count", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Execution_Count),
                        new Privobex.Data.GenericDbParameter("@ExecutionRunState_Code", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, ExecutionRunState_Code),
                        new Privobex.Data.GenericDbParameter("@ExecutionStatus_Code", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, ExecutionStatus_Code),
                        new Privobex.Data.GenericDbParameter("@ExecutionType_Code", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, ExecutionType_Code)
                    };
                }
            }
        }
    }
}

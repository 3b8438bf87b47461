/*
 * Gives callers one static way to reach data operations without holding a context instance: each
 * method passes its arguments, in order, to the method of the same name on DB.Context.Default and
 * hands back that method's result. Most operations come in pairs, a blocking form and an Async
 * form that returns the context method's Task. The blocking forms that return lists copy the
 * context's sequence into a new list with ToList. The Async list forms return the context's
 * Task<IList<T>> as it is. No method here keeps state, checks arguments or catches exceptions, so
 * null handling, defaults and failures all come from the context method that is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privobex.Data;
using Privobex.Otter.Data.Tables;
using static Privobex.Otter.Data.TableTypes;

namespace Privobex.Otter.Data
{
    public static partial class DB
    {
        /// <summary>
        /// AgentConnection_Id defaults to null, and that null is passed on unchanged, so the
        /// context method alone decides what a missing id means. The int? it returns, including
        /// null, goes straight back to the caller.
        /// </summary>
        public static int? AgentConnections_CreateConnection(string FromAddress_Text, int? AgentConnection_Id = null)
        {
            // DB.Context.Default is read again on every call, not cached, so each call uses
            // whatever instance that member returns at that moment.
            return DB.Context.Default.AgentConnections_CreateConnection(FromAddress_Text, AgentConnection_Id);
        }
        /// <summary>
        /// The context's Task is returned directly without await, so no async state machine is
        /// built here. An exception the context method throws before it produces its Task escapes
        /// from this call itself, not later when the Task is awaited.
        /// </summary>
        public static Task<int?> AgentConnections_CreateConnectionAsync(string FromAddress_Text, int? AgentConnection_Id = null)
        {
            return DB.Context.Default.AgentConnections_CreateConnectionAsync(FromAddress_Text, AgentConnection_Id);
        }

        /// <summary>
        /// Takes no arguments and returns nothing, so this call cannot tell the caller how many
        /// rows, if any, the context method changed.
        /// </summary>
        public static void AgentConnections_DeactivateAll()
        {
            DB.Context.Default.AgentConnections_DeactivateAll();
        }
        /// <summary>
        /// Returns the context's Task unawaited. Callers must await it to see completion or any
        /// failure.
        /// </summary>
        public static Task AgentConnections_DeactivateAllAsync()
        {
            return DB.Context.Default.AgentConnections_DeactivateAllAsync();
        }

        /// <summary>
        /// The nullable id is passed on even when it is null. This wrapper rejects nothing, so a
        /// null reaches the context method as is.
        /// </summary>
        public static void AgentConnections_DeleteConnection(int? AgentConnection_Id)
        {
            DB.Context.Default.AgentConnections_DeleteConnection(AgentConnection_Id);
        }
        public static Task AgentConnections_DeleteConnectionAsync(int? AgentConnection_Id)
        {
            return DB.Context.Default.AgentConnections_DeleteConnectionAsync(AgentConnection_Id);
        }

        /// <summary>
        /// ToList reads the whole sequence from the context now and returns a new
        /// List&lt;AgentConnections&gt;, so later changes to that source do not show in the
        /// caller's list. An empty sequence gives an empty list. A null sequence makes ToList throw
        /// ArgumentNullException. Max_Count defaults to null and is passed on untouched.
        /// </summary>
        public static IList<AgentConnections> AgentConnections_GetConnections(int? Max_Count = null)
        {
            return DB.Context.Default.AgentConnections_GetConnections(Max_Count).ToList();
        }
        /// <summary>
        /// No ToList runs here, unlike the blocking form. The context already returns
        /// Task&lt;IList&lt;AgentConnections&gt;&gt;, so the caller receives exactly the list
        /// instance the context method builds.
        /// </summary>
        public static Task<IList<AgentConnections>> AgentConnections_GetConnectionsAsync(int? Max_Count = null)
        {
            return DB.Context.Default.AgentConnections_GetConnectionsAsync(Max_Count);
        }

        /// <summary>
        /// ConnectionStatus_Code and Details_Text are both strings. If they are swapped at a call
        /// site or in the call below, the code still compiles, and each value quietly lands in the
        /// other's slot.
        /// </summary>
        public static void AgentConnections_UpdateConnection(int? AgentConnection_Id, DateTime? Disconnected_Date, string ConnectionStatus_Code, string Details_Text)
        {
            DB.Context.Default.AgentConnections_UpdateConnection(AgentConnection_Id, Disconnected_Date, ConnectionStatus_Code, Details_Text);
        }
        public static Task AgentConnections_UpdateConnectionAsync(int? AgentConnection_Id, DateTime? Disconnected_Date, string ConnectionStatus_Code, string Details_Text)
        {
            return DB.Context.Default.AgentConnections_UpdateConnectionAsync(AgentConnection_Id, Disconnected_Date, ConnectionStatus_Code, Details_Text);
        }

        /// <summary>
        /// A C# default parameter value is copied into each calling assembly at compile time.
        /// Changing the ApiKey_Id default of null here therefore affects only callers that are
        /// rebuilt afterwards.
        /// </summary>
        public static int? ApiKeys_CreateOrUpdateApiKey(
            string ApiKey_Text,
            string ApiKey_Description,
            string ApiKey_Configuration,
            int? ApiKey_Id = null
        )
        {
            // The three strings must stay in the same order as the context method's parameters,
            // because the compiler cannot catch a mix-up between arguments of the same type.
            return DB.Context.Default.ApiKeys_CreateOrUpdateApiKey(
                ApiKey_Text,
                ApiKey_Description,
                ApiKey_Configuration,
                ApiKey_Id
            );
        }
        /// <summary>
        /// Has the same parameters and default as the blocking overload. Keep the two in step so
        /// sync and async callers send the same values.
        /// </summary>
        public static Task<int?> ApiKeys_CreateOrUpdateApiKeyAsync(
            string ApiKey_Text,
            string ApiKey_Description,
            string ApiKey_Configuration,
            int? ApiKey_Id = null
        )
        {
            return DB.Context.Default.ApiKeys_CreateOrUpdateApiKeyAsync(
                ApiKey_Text,
                ApiKey_Description,
                ApiKey_Configuration,
                ApiKey_Id
            );
        }

        /// <summary>
        /// Returns nothing, so whether a row matched ApiKey_Id cannot be learned from this call.
        /// </summary>
        public static void ApiKeys_DeleteApiKey(int? ApiKey_Id)
        {
            DB.Context.Default.ApiKeys_DeleteApiKey(ApiKey_Id);
        }
        public static Task ApiKeys_DeleteApiKeyAsync(int? ApiKey_Id)
        {
            return DB.Context.Default.ApiKeys_DeleteApiKeyAsync(ApiKey_Id);
        }

        /// <summary>
        /// Returns the single ApiKeyAccessLogs object the context produces, with no null check
        /// here. Callers must handle whatever the context returns for an id that matches nothing.
        /// </summary>
        public static ApiKeyAccessLogs ApiKeys_GetAccessLog(int? ApiKeyAccessLog_Id)
        {
            return DB.Context.Default.ApiKeys_GetAccessLog(ApiKeyAccessLog_Id);
        }
        public static Task<ApiKeyAccessLogs> ApiKeys_GetAccessLogAsync(int? ApiKeyAccessLog_Id)
        {
            return DB.Context.Default.ApiKeys_GetAccessLogAsync(ApiKeyAccessLog_Id);
        }

        /// <summary>
        /// Both arguments are nullable but have no default, so every caller must pass them
        /// explicitly, even as null. The result is copied into a new list by ToList.
        /// </summary>
        public static IList<ApiKeyAccessLogs> ApiKeys_GetAccessLogs(int? ApiKey_Id, int? Log_Count)
        {
            return DB.Context.Default.ApiKeys_GetAccessLogs(ApiKey_Id, Log_Count).ToList();
        }
        /// <summary>
        /// Returns the context's list Task as it is, with no copy. Contrast the blocking form
        /// above.
        /// </summary>
        public static Task<IList<ApiKeyAccessLogs>> ApiKeys_GetAccessLogsAsync(int? ApiKey_Id, int? Log_Count)
        {
            return DB.Context.Default.ApiKeys_GetAccessLogsAsync(ApiKey_Id, Log_Count);
        }

        /// <summary>
        /// Looks up by numeric id. The variant below looks up by ApiKey_Text instead. Both return
        /// the same Tables.ApiKeys type that the context method returns.
        /// </summary>
        public static Tables.ApiKeys ApiKeys_GetApiKey(int? ApiKey_Id)
        {
            return DB.Context.Default.ApiKeys_GetApiKey(ApiKey_Id);
        }
        public static Task<Tables.ApiKeys> ApiKeys_GetApiKeyAsync(int? ApiKey_Id)
        {
            return DB.Context.Default.ApiKeys_GetApiKeyAsync(ApiKey_Id);
        }

        /// <summary>
        /// ApiKey_Text is passed on exactly as given, with no trimming or case change here, so any
        /// matching rules belong to the context method.
        /// </summary>
        public static Tables.ApiKeys ApiKeys_GetApiKeyByName(string ApiKey_Text)
        {
            return DB.Context.Default.ApiKeys_GetApiKeyByName(ApiKey_Text);
        }
        public static Task<Tables.ApiKeys> ApiKeys_GetApiKeyByNameAsync(string ApiKey_Text)
        {
            return DB.Context.Default.ApiKeys_GetApiKeyByNameAsync(ApiKey_Text);
        }

        /// <summary>
        /// Takes no filter. Every element the context yields is copied into a new list by ToList.
        /// </summary>
        public static IList<Tables.ApiKeys> ApiKeys_GetApiKeys()
        {
            return DB.Context.Default.ApiKeys_GetApiKeys().ToList();
        }
        public static Task<IList<Tables.ApiKeys>> ApiKeys_GetApiKeysAsync()
        {
            return DB.Context.Default.ApiKeys_GetApiKeysAsync();
        }

        /// <summary>
        /// Eight arguments are passed on in declaration order. The two byte[] bodies and the four
        /// strings reach the context method as the same references the caller supplied, with no
        /// null or length check here.
        /// </summary>
        public static void ApiKeys_LogRequest(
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
            DB.Context.Default.ApiKeys_LogRequest(
                ApiKey_Text,
                Request_Date,
                Request_Url,
                Request_Method,
                Request_Ip_Address,
                Response_StatusCode,
                Request_Body,
                Response_Body
            );
        }
        /// <summary>
        /// Must list its arguments in the same order as the blocking form. Four of them are
        /// adjacent strings whose swap would still compile.
        /// </summary>
        public static Task ApiKeys_LogRequestAsync(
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
            return DB.Context.Default.ApiKeys_LogRequestAsync(
                ApiKey_Text,
                Request_Date,
                Request_Url,
                Request_Method,
                Request_Ip_Address,
                Response_StatusCode,
                Request_Body,
                Response_Body
            );
        }

        /// <summary>
        /// Primary_Indicator is the only optional parameter and defaults to null. This wrapper adds
        /// no meaning to FailOver_Minutes or to the YNIndicator? it returns; both belong to the
        /// context method.
        /// </summary>
        public static YNIndicator? ClusterNodes_CheckPrimary(string Node_Name, string NodeType_Code, int? FailOver_Minutes, YNIndicator? Primary_Indicator = null)
        {
            return DB.Context.Default.ClusterNodes_CheckPrimary(Node_Name, NodeType_Code, FailOver_Minutes, Primary_Indicator);
        }
        public static Task<YNIndicator?> ClusterNodes_CheckPrimaryAsync(string Node_Name, string NodeType_Code, int? FailOver_Minutes, YNIndicator? Primary_Indicator = null)
        {
            return DB.Context.Default.ClusterNodes_CheckPrimaryAsync(Node_Name, NodeType_Code, FailOver_Minutes, Primary_Indicator);
        }

        /// <summary>
        /// Node_Name, NodeType_Code and Node_Configuration are all strings, so their order here
        /// must match the context method exactly. ClusterNode_Id defaults to null.
        /// </summary>
        public static int? ClusterNodes_CreateOrUpdate(string Node_Name, string NodeType_Code, string Node_Configuration, int? ClusterNode_Id = null)
        {
            return DB.Context.Default.ClusterNodes_CreateOrUpdate(Node_Name, NodeType_Code, Node_Configuration, ClusterNode_Id);
        }
        public static Task<int?> ClusterNodes_CreateOrUpdateAsync(string Node_Name, string NodeType_Code, string Node_Configuration, int? ClusterNode_Id = null)
        {
            return DB.Context.Default.ClusterNodes_CreateOrUpdateAsync(Node_Name, NodeType_Code, Node_Configuration, ClusterNode_Id);
        }

        /// <summary>
        /// Picks the node by the pair Node_Name and NodeType_Code, not by an id. Both strings reach
        /// the context method in that order.
        /// </summary>
        public static void ClusterNodes_DeleteNode(string Node_Name, string NodeType_Code)
        {
            DB.Context.Default.ClusterNodes_DeleteNode(Node_Name, NodeType_Code);
        }
        public static Task ClusterNodes_DeleteNodeAsync(string Node_Name, string NodeType_Code)
        {
            return DB.Context.Default.ClusterNodes_DeleteNodeAsync(Node_Name, NodeType_Code);
        }

        /// <summary>
        /// ToList copies the returned nodes into a new list. An empty result gives an empty list,
        /// not null.
        /// </summary>
        public static IList<ClusterNodes> ClusterNodes_GetNodes()
        {
            return DB.Context.Default.ClusterNodes_GetNodes().ToList();
        }
        public static Task<IList<ClusterNodes>> ClusterNodes_GetNodesAsync()
        {
            return DB.Context.Default.ClusterNodes_GetNodesAsync();
        }

        /// <summary>
        /// Takes no arguments. Whatever the context method does acts on state it reads itself.
        /// </summary>
        public static void ClusterNodes_ReassignStaleJobs()
        {
            DB.Context.Default.ClusterNodes_ReassignStaleJobs();
        }
        public static Task ClusterNodes_ReassignStaleJobsAsync()
        {
            return DB.Context.Default.ClusterNodes_ReassignStaleJobsAsync();
        }

        /// <summary>
        /// The date is neither converted nor checked here, so its DateTimeKind reaches the context
        /// method exactly as the caller set it.
        /// </summary>
        public static void ClusterNodes_SetStale(DateTime? OldestLiveTime_Date)
        {
            DB.Context.Default.ClusterNodes_SetStale(OldestLiveTime_Date);
        }
        public static Task ClusterNodes_SetStaleAsync(DateTime? OldestLiveTime_Date)
        {
            return DB.Context.Default.ClusterNodes_SetStaleAsync(OldestLiveTime_Date);
        }

        /// <summary>
        /// Returns the string the context method returns. Key_Name and Value_Text are both passed
        /// on untouched.
        /// </summary>
        public static string Configuration_GetOrAddValue(string Key_Name, string Value_Text)
        {
            return DB.Context.Default.Configuration_GetOrAddValue(Key_Name, Value_Text);
        }
        public static Task<string> Configuration_GetOrAddValueAsync(string Key_Name, string Value_Text)
        {
            return DB.Context.Default.Configuration_GetOrAddValueAsync(Key_Name, Value_Text);
        }

        /// <summary>
        /// Returns a whole Tables.Configuration object, not only its text, so callers read the
        /// value from that object.
        /// </summary>
        public static Tables.Configuration Configuration_GetValue(string Key_Name)
        {
            return DB.Context.Default.Configuration_GetValue(Key_Name);
        }
        public static Task<Tables.Configuration> Configuration_GetValueAsync(string Key_Name)
        {
            return DB.Context.Default.Configuration_GetValueAsync(Key_Name);
        }

        /// <summary>
        /// ToList copies every configuration entry into a new list that the caller may change
        /// without touching the source.
        /// </summary>
        public static IList<Tables.Configuration> Configuration_GetValues()
        {
            return DB.Context.Default.Configuration_GetValues().ToList();
        }
        public static Task<IList<Tables.Configuration>> Configuration_GetValuesAsync()
        {
            return DB.Context.Default.Configuration_GetValuesAsync();
        }

        /// <summary>
        /// Returns nothing, so the caller cannot tell from this call whether an entry was added or
        /// replaced.
        /// </summary>
        public static void Configuration_SetValue(string Key_Name, string Value_Text)
        {
            DB.Context.Default.Configuration_SetValue(Key_Name, Value_Text);
        }
        public static Task Configuration_SetValueAsync(string Key_Name, string Value_Text)
        {
            return DB.Context.Default.Configuration_SetValueAsync(Key_Name, Value_Text);
        }

        /// <summary>
        /// AllowFunctionAccess_Indicator is a nullable YNIndicator with no default, so callers must
        /// supply it, possibly as null. Only Credential_Id is optional.
        /// </summary>
        public static int? Credentials_CreateOrUpdateCredential(
            string Credential_Name,
            int? Environment_Id,
            string LegacyResourceCredentialType_Name,
            string Configuration_Xml,
            YNIndicator? AllowFunctionAccess_Indicator,
            int? Credential_Id = null)
        {
            // The six arguments follow the declaration order. The three strings sit next to each
            // other, so they are the easiest to misplace.
            return DB.Context.Default.Credentials_CreateOrUpdateCredential(
                Credential_Name,
                Environment_Id,
                LegacyResourceCredentialType_Name,
                Configuration_Xml,
                AllowFunctionAccess_Indicator,
                Credential_Id
            );
        }
        public static Task<int?> Credentials_CreateOrUpdateCredentialAsync(
            string Credential_Name,
            int? Environment_Id,
            string LegacyResourceCredentialType_Name,
            string Configuration_Xml,
            YNIndicator? AllowFunctionAccess_Indicator,
            int? Credential_Id = null)
        {
            return DB.Context.Default.Credentials_CreateOrUpdateCredentialAsync(
                Credential_Name,
                Environment_Id,
                LegacyResourceCredentialType_Name,
                Configuration_Xml,
                AllowFunctionAccess_Indicator,
                Credential_Id
            );
        }

        /// <summary>
        /// A delete call that returns a Credentials_Extended value, as the context method's return
        /// type requires. This wrapper passes that value back unchanged.
        /// </summary>
        public static Credentials_Extended Credentials_DeleteCredential(int? Credential_Id)
        {
            return DB.Context.Default.Credentials_DeleteCredential(Credential_Id);
        }
        public static Task<Credentials_Extended> Credentials_DeleteCredentialAsync(int? Credential_Id)
        {
            return DB.Context.Default.Credentials_DeleteCredentialAsync(Credential_Id);
        }

        /// <summary>
        /// Returns the context's Credentials_Extended result for the id, with no null check here.
        /// </summary>
        public static Credentials_Extended Credentials_GetCredential(int? Credential_Id)
        {
            return DB.Context.Default.Credentials_GetCredential(Credential_Id);
        }
        public static Task<Credentials_Extended> Credentials_GetCredentialAsync(int? Credential_Id)
        {
            return DB.Context.Default.Credentials_GetCredentialAsync(Credential_Id);
        }

        /// <summary>
        /// The type name comes first and the credential name second. Both are strings, so a swap at
        /// a call site would compile and search with the wrong values.
        /// </summary>
        public static Credentials_Extended Credentials_GetCredentialByName(string LegacyResourceCredentialType_Name, string Credential_Name)
        {
            return DB.Context.Default.Credentials_GetCredentialByName(LegacyResourceCredentialType_Name, Credential_Name);
        }
        public static Task<Credentials_Extended> Credentials_GetCredentialByNameAsync(string LegacyResourceCredentialType_Name, string Credential_Name)
        {
            return DB.Context.Default.Credentials_GetCredentialByNameAsync(LegacyResourceCredentialType_Name, Credential_Name);
        }

        /// <summary>
        /// ToList copies the credentials into a new list as soon as this method is called.
        /// </summary>
        public static IList<Credentials_Extended> Credentials_GetCredentials()
        {
            return DB.Context.Default.Credentials_GetCredentials().ToList();
        }
        public static Task<IList<Credentials_Extended>> Credentials_GetCredentialsAsync()
        {
            return DB.Context.Default.Credentials_GetCredentialsAsync();
        }

        /// <summary>
        /// All three filters default to null, so a call with no arguments passes three nulls. What
        /// a null filter means is decided by the context method, not here.
        /// </summary>
        public static void DemoServerConfigurations_DeleteConfigurations(
            string Server_Name = null,
            string ServerConfigurationType_Name = null,
            string ServerConfigurationKey_Name = null
        )
        {
            DB.Context.Default.DemoServerConfigurations_DeleteConfigurations(
                Server_Name,
                ServerConfigurationType_Name,
                ServerConfigurationKey_Name
            );
        }
        public static Task DemoServerConfigurations_DeleteConfigurationsAsync(
            string Server_Name = null,
            string ServerConfigurationType_Name = null,
            string ServerConfigurationKey_Name = null
        )
        {
            return DB.Context.Default.DemoServerConfigurations_DeleteConfigurationsAsync(
                Server_Name,
                ServerConfigurationType_Name,
                ServerConfigurationKey_Name
            );
        }

        /// <summary>
        /// Takes the same three optional filters as the delete method above. The matching rows are
        /// copied into a new list by ToList.
        /// </summary>
        public static IList<DemoServerConfigurations> DemoServerConfigurations_GetConfigurations(
            string Server_Name = null,
            string ServerConfigurationType_Name = null,
            string ServerConfigurationKey_Name = null
        )
        {
            return DB.Context.Default.DemoServerConfigurations_GetConfigurations(
                Server_Name,
                ServerConfigurationType_Name,
                ServerConfigurationKey_Name
            ).ToList();
        }
        /// <summary>
        /// Returns the context's Task unchanged. No ToList runs on this path.
        /// </summary>
        public static Task<IList<DemoServerConfigurations>> DemoServerConfigurations_GetConfigurationsAsync(
            string Server_Name = null,
            string ServerConfigurationType_Name = null,
            string ServerConfigurationKey_Name = null
        )
        {
            return DB.Context.Default.DemoServerConfigurations_GetConfigurationsAsync(
                Server_Name,
                ServerConfigurationType_Name,
                ServerConfigurationKey_Name
            );
        }

        /// <summary>
        /// All four strings are required and have no defaults. They are passed on in the order they
        /// are declared.
        /// </summary>
        public static void DemoServerConfigurations_SetConfiguration(
            string Server_Name,
            string ServerConfigurationType_Name,
            string ServerConfigurationKey_Name,
            string ServerConfiguration_Configuration
        )
        {
            DB.Context.Default.DemoServerConfigurations_SetConfiguration(
                Server_Name,
                ServerConfigurationType_Name,
                ServerConfigurationKey_Name,
                ServerConfiguration_Configuration
            );
        }
        public static Task DemoServerConfigurations_SetConfigurationAsync(
            string Server_Name,
            string ServerConfigurationType_Name,
            string ServerConfigurationKey_Name,
            string ServerConfiguration_Configuration
        )
        {
            return DB.Context.Default.DemoServerConfigurations_SetConfigurationAsync(
                Server_Name,
                ServerConfigurationType_Name,
                ServerConfigurationKey_Name,
                ServerConfiguration_Configuration
            );
        }

        /// <summary>
        /// ServerIds_Csv is passed on as one string. This wrapper does not split or parse the list.
        /// </summary>
        public static int? Environments_CreateOrUpdateEnvironment(string Environment_Name, string ServerIds_Csv, int? Parent_Environment_Id, int? Environment_Id = null)
        {
            return DB.Context.Default.Environments_CreateOrUpdateEnvironment(Environment_Name, ServerIds_Csv, Parent_Environment_Id, Environment_Id);
        }
        public static Task<int?> Environments_CreateOrUpdateEnvironmentAsync(string Environment_Name, string ServerIds_Csv, int? Parent_Environment_Id, int? Environment_Id = null)
        {
            return DB.Context.Default.Environments_CreateOrUpdateEnvironmentAsync(Environment_Name, ServerIds_Csv, Parent_Environment_Id, Environment_Id);
        }

        /// <summary>
        /// Returns nothing. Any failure comes as an exception from the context method.
        /// </summary>
        public static void Environments_DeleteEnvironment(int? Environment_Id)
        {
            DB.Context.Default.Environments_DeleteEnvironment(Environment_Id);
        }
        public static Task Environments_DeleteEnvironmentAsync(int? Environment_Id)
        {
            return DB.Context.Default.Environments_DeleteEnvironmentAsync(Environment_Id);
        }

        /// <summary>
        /// Both lookup keys are optional. A call with neither passes two nulls, and the context
        /// method decides what that returns.
        /// </summary>
        public static Environments_Extended Environments_GetEnvironment(int? Environment_Id = null, string Environment_Name = null)
        {
            return DB.Context.Default.Environments_GetEnvironment(Environment_Id, Environment_Name);
        }
        public static Task<Environments_Extended> Environments_GetEnvironmentAsync(int? Environment_Id = null, string Environment_Name = null)
        {
            return DB.Context.Default.Environments_GetEnvironmentAsync(Environment_Id, Environment_Name);
        }

        /// <summary>
        /// ToList copies every Environments_Extended entry into a new list.
        /// </summary>
        public static IList<Environments_Extended> Environments_GetEnvironments()
        {
            return DB.Context.Default.Environments_GetEnvironments().ToList();
        }
        public static Task<IList<Environments_Extended>> Environments_GetEnvironmentsAsync()
        {
            return DB.Context.Default.Environments_GetEnvironmentsAsync();
        }

        /// <summary>
        /// Server_Id and ServerRole_Id both default to null. The result is a list of
        /// Environments_Slim, not Environments_Extended, and is copied into a new list by ToList.
        /// </summary>
        public static IList<Environments_Slim> Environments_GetEnvironmentsForContext(int? Server_Id = null, int? ServerRole_Id = null)
        {
            return DB.Context.Default.Environments_GetEnvironmentsForContext(Server_Id, ServerRole_Id).ToList();
        }
        public static Task<IList<Environments_Slim>> Environments_GetEnvironmentsForContextAsync(int? Server_Id = null, int? ServerRole_Id = null)
        {
            return DB.Context.Default.Environments_GetEnvironmentsForContextAsync(Server_Id, ServerRole_Id);
        }

        /// <summary>
        /// Takes no parameters. The returned rows are copied into a new list.
        /// </summary>
        public static IList<EnvironmentServers> EnvironmentServers_GetEnvironmentServers()
        {
            return DB.Context.Default.EnvironmentServers_GetEnvironmentServers().ToList();
        }
        public static Task<IList<EnvironmentServers>> EnvironmentServers_GetEnvironmentServersAsync()
        {
            return DB.Context.Default.EnvironmentServers_GetEnvironmentServersAsync();
        }

        /// <summary>
        /// Lock_Sequence is optional here and defaults to null. The int? result from the context
        /// method is returned unchanged.
        /// </summary>
        public static int? ExclusiveLocks_EnterLock(string Token_Name, int? Execution_Id, int? Lock_Sequence = null)
        {
            return DB.Context.Default.ExclusiveLocks_EnterLock(Token_Name, Execution_Id, Lock_Sequence);
        }
        public static Task<int?> ExclusiveLocks_EnterLockAsync(string Token_Name, int? Execution_Id, int? Lock_Sequence = null)
        {
            return DB.Context.Default.ExclusiveLocks_EnterLockAsync(Token_Name, Execution_Id, Lock_Sequence);
        }

        /// <summary>
        /// Lock_Sequence has no default here, unlike in EnterLock, so callers must pass it
        /// explicitly.
        /// </summary>
        public static void ExclusiveLocks_ReleaseLock(string Token_Name, int? Lock_Sequence)
        {
            DB.Context.Default.ExclusiveLocks_ReleaseLock(Token_Name, Lock_Sequence);
        }
        public static Task ExclusiveLocks_ReleaseLockAsync(string Token_Name, int? Lock_Sequence)
        {
            return DB.Context.Default.ExclusiveLocks_ReleaseLockAsync(Token_Name, Lock_Sequence);
        }

        /// <summary>
        /// Acquired_Indicator defaults to null. The YNIndicator? result comes straight from the
        /// context method.
        /// </summary>
        public static YNIndicator? ExclusiveLocks_TryAcquireLock(string Token_Name, int? Lock_Sequence, YNIndicator? Acquired_Indicator = null)
        {
            return DB.Context.Default.ExclusiveLocks_TryAcquireLock(Token_Name, Lock_Sequence, Acquired_Indicator);
        }
        public static Task<YNIndicator?> ExclusiveLocks_TryAcquireLockAsync(string Token_Name, int? Lock_Sequence, YNIndicator? Acquired_Indicator = null)
        {
            return DB.Context.Default.ExclusiveLocks_TryAcquireLockAsync(Token_Name, Lock_Sequence, Acquired_Indicator);
        }

        /// <summary>
        /// ServerId_Csv is passed on as a single string, with no parsing here.
        /// </summary>
        public static void Executions_AddJobServers(int? Execution_Id, string ServerId_Csv)
        {
            DB.Context.Default.Executions_AddJobServers(Execution_Id, ServerId_Csv);
        }
        public static Task Executions_AddJobServersAsync(int? Execution_Id, string ServerId_Csv)
        {
            return DB.Context.Default.Executions_AddJobServersAsync(Execution_Id, ServerId_Csv);
        }

        /// <summary>
        /// LogEntries_Table is passed on without ToList. A lazy sequence from the caller is
        /// therefore read, if at all, by the context method and not here.
        /// </summary>
        public static void Executions_AddLogEntries(
            int? Execution_Id,
            int? Scope_Sequence,
            IEnumerable<ScopedExecutionLogEntry> LogEntries_Table,
            int? Start_Sequence)
        {
            DB.Context.Default.Executions_AddLogEntries(
                Execution_Id,
                Scope_Sequence,
                LogEntries_Table,
                Start_Sequence
            );
        }
        public static Task Executions_AddLogEntriesAsync(
            int? Execution_Id,
            int? Scope_Sequence,
            IEnumerable<ScopedExecutionLogEntry> LogEntries_Table,
            int? Start_Sequence)
        {
            return DB.Context.Default.Executions_AddLogEntriesAsync(
                Execution_Id,
                Scope_Sequence,
                LogEntries_Table,
                Start_Sequence
            );
        }

        /// <summary>
        /// LogEntry_Text is a byte[] rather than a string, so any text encoding is chosen by the
        /// caller. LogEntry_Sequence is the only optional argument.
        /// </summary>
        public static void Executions_AddLogEntry(int? Execution_Id, int? Scope_Sequence, int? LogEntry_Level, byte[] LogEntry_Text, DateTime? LogEntry_Date, int? LogEntry_Sequence = null)
        {
            DB.Context.Default.Executions_AddLogEntry(Execution_Id, Scope_Sequence, LogEntry_Level, LogEntry_Text, LogEntry_Date, LogEntry_Sequence);
        }
        public static Task Executions_AddLogEntryAsync(int? Execution_Id, int? Scope_Sequence, int? LogEntry_Level, byte[] LogEntry_Text, DateTime? LogEntry_Date, int? LogEntry_Sequence = null)
        {
            return DB.Context.Default.Executions_AddLogEntryAsync(Execution_Id, Scope_Sequence, LogEntry_Level, LogEntry_Text, LogEntry_Date, LogEntry_Sequence);
        }

        /// <summary>
        /// Takes only the execution id. The context method decides what a null id does.
        /// </summary>
        public static void Executions_BeginExecution(int? Execution_Id)
        {
            DB.Context.Default.Executions_BeginExecution(Execution_Id);
        }
        public static Task Executions_BeginExecutionAsync(int? Execution_Id)
        {
            return DB.Context.Default.Executions_BeginExecutionAsync(Execution_Id);
        }

        /// <summary>
        /// CanceledBy_User_Name is required, but this wrapper accepts it as null and passes it on.
        /// </summary>
        public static void Executions_CancelExecution(int? Execution_Id, string CanceledBy_User_Name)
        {
            DB.Context.Default.Executions_CancelExecution(Execution_Id, CanceledBy_User_Name);
        }
        public static Task Executions_CancelExecutionAsync(int? Execution_Id, string CanceledBy_User_Name)
        {
            return DB.Context.Default.Executions_CancelExecutionAsync(Execution_Id, CanceledBy_User_Name);
        }

        /// <summary>
        /// End_Date and ExecutionStatus_Code both default to null, so a caller can pass only the id
        /// and leave the context method to supply the rest.
        /// </summary>
        public static void Executions_CompleteExecution(int? Execution_Id, DateTime? End_Date = null, string ExecutionStatus_Code = null)
        {
            DB.Context.Default.Executions_CompleteExecution(Execution_Id, End_Date, ExecutionStatus_Code);
        }
        public static Task Executions_CompleteExecutionAsync(int? Execution_Id, DateTime? End_Date = null, string ExecutionStatus_Code = null)
        {
            return DB.Context.Default.Executions_CompleteExecutionAsync(Execution_Id, End_Date, ExecutionStatus_Code);
        }

        /// <summary>
        /// HighestLogEntry_Level and SetHighest_Indicator are the two optional trailing arguments.
        /// Both are passed on as null when left out.
        /// </summary>
        public static void Executions_CompleteLogScope(
            int? Execution_Id,
            int? Scope_Sequence,
            DateTime? End_Date,
            int? HighestLogEntry_Level = null,
            YNIndicator? SetHighest_Indicator = null)
        {
            DB.Context.Default.Executions_CompleteLogScope(
                Execution_Id,
                Scope_Sequence,
                End_Date,
                HighestLogEntry_Level,
                SetHighest_Indicator
            );
        }
        public static Task Executions_CompleteLogScopeAsync(
            int? Execution_Id,
            int? Scope_Sequence,
            DateTime? End_Date,
            int? HighestLogEntry_Level = null,
            YNIndicator? SetHighest_Indicator = null)
        {
            return DB.Context.Default.Executions_CompleteLogScopeAsync(
                Execution_Id,
                Scope_Sequence,
                End_Date,
                HighestLogEntry_Level,
                SetHighest_Indicator
            );
        }

        /// <summary>
        /// Only ExecutionType_Code is required. The other nine parameters default to null and mix
        /// strings, ints, a DateTime and a YNIndicator. Positional calls are easy to misalign, so
        /// named arguments are the safer way to call this.
        /// </summary>
        public static int? Executions_CreateExecution(
            string ExecutionType_Code,
            DateTime? Start_Date = null,
            string ExecutionRunState_Code = null,
            string ExecutionType_Name = null,
            string Execution_Configuration = null,
            int? Job_Id = null,
            int? Server_Id = null,
            YNIndicator? AssignClusterNode_Indicator = null,
            string CreatedBy_User_Name = null,
            int? Execution_Id = null)
        {
            // The ten arguments go to the context method in exactly the declared order. Several
            // neighbours are strings, so a reordering could compile unnoticed.
            return DB.Context.Default.Executions_CreateExecution(
                ExecutionType_Code,
                Start_Date,
                ExecutionRunState_Code,
                ExecutionType_Name,
                Execution_Configuration,
                Job_Id,
                Server_Id,
                AssignClusterNode_Indicator,
                CreatedBy_User_Name,
                Execution_Id
            );
        }
        public static Task<int?> Executions_CreateExecutionAsync(
            string ExecutionType_Code,
            DateTime? Start_Date = null,
            string ExecutionRunState_Code = null,
            string ExecutionType_Name = null,
            string Execution_Configuration = null,
            int? Job_Id = null,
            int? Server_Id = null,
            YNIndicator? AssignClusterNode_Indicator = null,
            string CreatedBy_User_Name = null,
            int? Execution_Id = null)
        {
            return DB.Context.Default.Executions_CreateExecutionAsync(
                ExecutionType_Code,
                Start_Date,
                ExecutionRunState_Code,
                ExecutionType_Name,
                Execution_Configuration,
                Job_Id,
                Server_Id,
                AssignClusterNode_Indicator,
                CreatedBy_User_Name,
                Execution_Id
            );
        }

        /// <summary>
        /// Scope_Name is a byte[]. Parent_Scope_Sequence has no default, though it is nullable, so
        /// callers must pass it explicitly. Scope_Sequence defaults to null, and the int? result is
        /// returned unchanged.
        /// </summary>
        public static int? Executions_CreateLogScope(
            int? Execution_Id,
            byte[] Scope_Name,
            int? Parent_Scope_Sequence,
            DateTime? Start_Date,
            int? Scope_Sequence = null)
        {
            return DB.Context.Default.Executions_CreateLogScope(
                Execution_Id,
                Scope_Name,
                Parent_Scope_Sequence,
                Start_Date,
                Scope_Sequence
            );
        }
        public static Task<int?> Executions_CreateLogScopeAsync(
            int? Execution_Id,
            byte[] Scope_Name,
            int? Parent_Scope_Sequence,
            DateTime? Start_Date,
            int? Scope_Sequence = null)
        {
            return DB.Context.Default.Executions_CreateLogScopeAsync(
                Execution_Id,
                Scope_Name,
                Parent_Scope_Sequence,
                Start_Date,
                Scope_Sequence
            );
        }

        /// <summary>
        /// Returns nothing. Whether the id matched a row cannot be seen from this call.
        /// </summary>
        public static void Executions_DeleteExecution(int? Execution_Id)
        {
            DB.Context.Default.Executions_DeleteExecution(Execution_Id);
        }
        public static Task Executions_DeleteExecutionAsync(int? Execution_Id)
        {
            return DB.Context.Default.Executions_DeleteExecutionAsync(Execution_Id);
        }

        /// <summary>
        /// Returns the Executions_Extended object the context method produces, with no null check
        /// here.
        /// </summary>
        public static Executions_Extended Executions_GetExecution(int? Execution_Id)
        {
            return DB.Context.Default.Executions_GetExecution(Execution_Id);
        }
        /// <summary>
        /// Returns the context's Task unawaited, so exceptions raised before the Task exists come
        /// from this call itself.
        /// </summary>
        public static Task<Executions_Extended> Executions_GetExecutionAsync(int? Execution_Id)
        {
            return DB.Context.Default.Executions_GetExecutionAsync(Execution_Id);
        }
    }
}

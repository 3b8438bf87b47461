using System;
using Privobex.Data;

// The rows the stored procedures return, one class per result set shape. Each property takes
// the column of the same name; *_Extended rows add the names of the rows their ids point at.
namespace Privobex.Otter.Data.Tables
{
    /// <summary>
    /// A server row, whichever procedure returned it.
    /// </summary>
    public interface IServer
    {
        /// <summary>
        /// Servers_Extended and Servers_Slim both implement this, so a member added here must be
        /// added to both with the same name and type.
        /// </summary>
        int Server_Id { get; }
        string Server_Name { get; }
        /// <summary>
        /// HasNullAgent and HasLocalAgent read this string through Persistence.IsExactType, so both
        /// checks work on either server row shape.
        /// </summary>
        string Agent_Configuration { get; }
        string Agent_Version { get; }
    }

    /// <summary>
    /// A server role row, whichever procedure returned it.
    /// </summary>
    public interface IServerRole
    {
        /// <summary>
        /// Implemented by ServerRoles_Extended, ServerRoles_Slim and ServerRoleServers_Extended, so
        /// all three must keep these members with matching names and types.
        /// </summary>
        int ServerRole_Id { get; }
        string ServerRole_Name { get; }
        /// <summary>
        /// Nullable in every implementing row; making it int here would force the same change in
        /// all three classes.
        /// </summary>
        int? Raft_Id { get; }
        string CollectOperations_Csv { get; }
    }

    public sealed class AgentConnections
    {
        public int AgentConnection_Id { get; set; }
        public string FromAddress_Text { get; set; }
        public DateTime Connected_Date { get; set; }
        /// <summary>
        /// Nullable while Connected_Date is not, so a connection row can exist with no disconnect
        /// date.
        /// </summary>
        public DateTime? Disconnected_Date { get; set; }
        public string ConnectionStatus_Code { get; set; }
        public string Details_Text { get; set; }
    }

    public sealed class ApiKeyAccessLogs
    {
        public int ApiKeyAccessLog_Id { get; set; }
        public int ApiKey_Id { get; set; }
        public string ApiKey_Text { get; set; }
        public DateTime Request_Date { get; set; }
        public string Request_Url { get; set; }
        public string Request_Method { get; set; }
        public string Request_Ip_Address { get; set; }
        /// <summary>
        /// Nullable, so a logged request can carry no status code at all.
        /// </summary>
        public int? Response_StatusCode { get; set; }
        public byte[] Request_Body { get; set; }
        public byte[] Response_Body { get; set; }
    }

    public sealed class ApiKeys
    {
        public int ApiKey_Id { get; set; }
        public string ApiKey_Text { get; set; }
        public string ApiKey_Description { get; set; }
        public string ApiKey_Configuration { get; set; }
    }

    public sealed class ClusterNodes
    {
        public int ClusterNode_Id { get; set; }
        public string Node_Name { get; set; }
        public string NodeType_Code { get; set; }
        public string Node_Configuration { get; set; }
        public DateTime LastActive_Date { get; set; }
        public YNIndicator Primary_Indicator { get; set; }
        public YNIndicator Stale_Indicator { get; set; }
    }

    public sealed class Configuration
    {
        public string Key_Name { get; set; }
        public string Value_Text { get; set; }
    }

    public sealed class Credentials_Extended
    {
        public int Credential_Id { get; set; }
        public string Credential_Name { get; set; }
        /// <summary>
        /// Nullable, so a credential row may carry no environment id.
        /// </summary>
        public int? Environment_Id { get; set; }
        public string Environment_Name { get; set; }
        public string LegacyResourceCredentialType_Name { get; set; }
        public string Configuration_Xml { get; set; }
        public YNIndicator AllowFunctionAccess_Indicator { get; set; }
    }

    public sealed class DemoServerConfigurations
    {
        public string Server_Name { get; set; }
        public string ServerConfigurationType_Name { get; set; }
        public string ServerConfigurationKey_Name { get; set; }
        public string ServerConfiguration_Configuration { get; set; }
    }

    public sealed class DiscoveredRaftItems_Extended
    {
        public int Raft_Id { get; set; }
        public string Raft_Name { get; set; }
        public int RaftItemType_Code { get; set; }
        public string RaftItem_Name { get; set; }
        public string DisplayName_Text { get; set; }
        public string Description_Text { get; set; }
    }

    public sealed class EnvironmentServers
    {
        public int Environment_Id { get; set; }
        public string Environment_Name { get; set; }
        public int Server_Id { get; set; }
        public string Server_Name { get; set; }
    }

    public sealed class Environments_Extended
    {
        public int Environment_Id { get; set; }
        public string Environment_Name { get; set; }
        /// <summary>
        /// Nullable, so an environment row can have no parent id.
        /// </summary>
        public int? Parent_Environment_Id { get; set; }
        public string Parent_Environment_Name { get; set; }
    }

    /// <summary>
    /// Same columns and types as Environments_Extended but a separate type, so a change to one does
    /// not reach the other; Deconstruct hands out a list of these.
    /// </summary>
    public sealed class Environments_Slim
    {
        public int Environment_Id { get; set; }
        public string Environment_Name { get; set; }
        public int? Parent_Environment_Id { get; set; }
        public string Parent_Environment_Name { get; set; }
    }

    public sealed class Executions_Extended
    {
        public int Execution_Id { get; set; }
        public string ExecutionType_Code { get; set; }
        public string ExecutionType_Name { get; set; }
        public string ExecutionRunState_Code { get; set; }
        public string ExecutionStatus_Code { get; set; }
        public DateTime Start_Date { get; set; }
        /// <summary>
        /// Nullable, unlike Start_Date, so an execution row can have a start with no end.
        /// </summary>
        public DateTime? End_Date { get; set; }
        public string Execution_Configuration { get; set; }
        public int? Job_Id { get; set; }
        public string Job_Name { get; set; }
        public int? Server_Id { get; set; }
        public string Server_Name { get; set; }
        public int? ClusterNode_Id { get; set; }
        public string CreatedBy_User_Name { get; set; }
        public string CanceledBy_User_Name { get; set; }
    }

    public sealed class Groups
    {
        public string Group_Name { get; set; }
    }

    public sealed class IndexStatistics
    {
        public string Table_Name { get; set; }
        public string Index_Name { get; set; }
        /// <summary>
        /// Nullable long, so a count can be absent and can exceed the int range.
        /// </summary>
        public long? Row_Count { get; set; }
    }

    public sealed class Jobs_Extended
    {
        public int Job_Id { get; set; }
        public string Job_Name { get; set; }
        public string Job_Configuration { get; set; }
        public string JobState_Code { get; set; }
        public YNIndicator Recurring_Indicator { get; set; }
        public YNIndicator Disabled_Indicator { get; set; }
        public string TriggeredByTemplate_Name { get; set; }
        public string CreatedBy_User_Name { get; set; }
        /// <summary>
        /// Unlike on execution rows, the start date here is nullable too.
        /// </summary>
        public DateTime? Start_Date { get; set; }
        public DateTime? LastRun_Date { get; set; }
        public int? Latest_Execution_Id { get; set; }
    }

    public sealed class LogMessages_Categories
    {
        public string Category_Name { get; set; }
        public int Message_Count { get; set; }
    }

    public sealed class LogMessages_Extended
    {
        public int LogMessage_Id { get; set; }
        public string Message_Text { get; set; }
        public int Message_Level { get; set; }
        public string Category_Name { get; set; }
        public byte[] Details_Bytes { get; set; }
        public YNIndicator ShowNotification_Indicator { get; set; }
        public DateTime Logged_Date { get; set; }
        public int? Job_Id { get; set; }
        public string Job_Name { get; set; }
        public int? Server_Id { get; set; }
        public string Server_Name { get; set; }
        public int? Environment_Id { get; set; }
        public string Environment_Name { get; set; }
    }

    public sealed class Privileges_Extended
    {
        public int Privilege_Id { get; set; }
        public int? UserDirectory_Id { get; set; }
        public string UserDirectory_Name { get; set; }
        public string Principal_Name { get; set; }
        public string PrincipalType_Code { get; set; }
        public int Role_Id { get; set; }
        public string Role_Name { get; set; }
        public int? Environment_Id { get; set; }
        public string Environment_Name { get; set; }
        public string PrivilegeType_Code { get; set; }
    }

    /// <summary>
    /// Has no raft id or item name, unlike RaftItems_Extended; it ties to an item only through
    /// RaftItem_Id and the version number.
    /// </summary>
    public sealed class RaftItemVersions : IRaftItem
    {
        public int RaftItem_Id { get; set; }
        public int RaftItemVersion_Number { get; set; }
        public DateTime ModifiedOn_Date { get; set; }
        public string ModifiedBy_User_Name { get; set; }
        public byte[] Content_Bytes { get; set; }
    }

    public sealed class RaftItems_Extended : IRaftItem
    {
        public int RaftItem_Id { get; set; }
        public int Raft_Id { get; set; }
        public string Raft_Name { get; set; }
        public int RaftItemType_Code { get; set; }
        public string RaftItem_Name { get; set; }
        public DateTime ModifiedOn_Date { get; set; }
        public string ModifiedBy_User_Name { get; set; }
        public int ActiveVersion_Number { get; set; }
        public byte[] Content_Bytes { get; set; }
    }

    public sealed class RaftVariables
    {
        public int Raft_Id { get; set; }
        public string Variable_Name { get; set; }
        public string ValueType_Code { get; set; }
        /// <summary>
        /// A string here, while Variables.Variable_Value is bytes, so values cannot move between
        /// the two rows without a conversion.
        /// </summary>
        public string Variable_Value { get; set; }
    }

    /// <summary>
    /// RaftId() pairs Raft_Id with Raft_Name, and IsDefaultRaft compares Raft_Name against the
    /// default name ignoring case.
    /// </summary>
    public sealed class Rafts
    {
        public int Raft_Id { get; set; }
        public string Raft_Name { get; set; }
        public int? Environment_Id { get; set; }
        public string Environment_Name { get; set; }
        public string Raft_Configuration { get; set; }
        public YNIndicator RestrictToPipelineRafts_Indicator { get; set; }
    }

    public sealed class RoleTasks_Extended
    {
        public int Role_Id { get; set; }
        public int Task_Id { get; set; }
        public string Task_Name { get; set; }
    }

    public sealed class Roles
    {
        public int Role_Id { get; set; }
        public string Role_Name { get; set; }
        public string Role_Description { get; set; }
        public YNIndicator Anonymous_Indicator { get; set; }
    }

    public sealed class ScopedExecutionLogEntries
    {
        public int Execution_Id { get; set; }
        public int Scope_Sequence { get; set; }
        public int LogEntry_Sequence { get; set; }
        public int LogEntry_Level { get; set; }
        /// <summary>
        /// Held as bytes, not a string, so readers must decode it; Scope_Name on the scope rows is
        /// held the same way.
        /// </summary>
        public byte[] LogEntry_Text { get; set; }
        public DateTime LogEntry_Date { get; set; }
    }

    public sealed class ScopedExecutionLogs
    {
        public int Execution_Id { get; set; }
        public int Scope_Sequence { get; set; }
        /// <summary>
        /// Nullable while Scope_Sequence is not, so a scope row can have no parent sequence.
        /// </summary>
        public int? Parent_Scope_Sequence { get; set; }
        public byte[] Scope_Name { get; set; }
        public DateTime Start_Date { get; set; }
        public DateTime? End_Date { get; set; }
        public int? HighestLogEntry_Level { get; set; }
    }

    public sealed class SecureResources
    {
        public int SecureResource_Id { get; set; }
        public string SecureResource_Name { get; set; }
        public string SecureResource_Description { get; set; }
        public string Configuration_Xml { get; set; }
        public string Credential_Name { get; set; }
    }

    public sealed class ServerConfigurations_Extended
    {
        public int Server_Id { get; set; }
        public string Server_Name { get; set; }
        public string ServerConfigurationType_Name { get; set; }
        public string ServerConfigurationKey_Name { get; set; }
        public YNIndicator DriftDetected_Indicator { get; set; }
        /// <summary>
        /// The role and execution links are nullable, so a collected row may have neither, while
        /// Collected_Date is not nullable.
        /// </summary>
        public int? CollectedFor_ServerRole_Id { get; set; }
        public string CollectedFor_ServerRole_Name { get; set; }
        public int? CollectedOn_Execution_Id { get; set; }
        public DateTime Collected_Date { get; set; }
        public string ServerConfiguration_Configuration { get; set; }
    }

    public sealed class ServerContainers_Extended
    {
        public int Server_Id { get; set; }
        public string Server_Name { get; set; }
        public string Container_Name { get; set; }
        public string Container_Id { get; set; }
        public string Image_Tag_Name { get; set; }
        public string Image_Id { get; set; }
        public int? CollectedFor_ServerRole_Id { get; set; }
        public int? CollectedOn_Execution_Id { get; set; }
        public DateTime Collected_Date { get; set; }
        public string ContainerDetails_Configuration { get; set; }
    }

    public sealed class ServerPackages_Extended
    {
        public int Server_Id { get; set; }
        public string Server_Name { get; set; }
        public string PackageType_Name { get; set; }
        public string Package_Name { get; set; }
        public string Package_Version { get; set; }
        public int? CollectedOn_Execution_Id { get; set; }
        public DateTime Collected_Date { get; set; }
        public string Url_Text { get; set; }
        public int? CollectedFor_ServerRole_Id { get; set; }
        public string CollectedFor_ServerRole_Name { get; set; }
        public string PackageDetails_Xml { get; set; }
    }

    public sealed class ServerRoleDependencies_Extended
    {
        public int ServerRole_Id { get; set; }
        public string ServerRole_Name { get; set; }
        public int DependsOn_ServerRole_Id { get; set; }
        public string DependsOn_ServerRole_Name { get; set; }
    }

    /// <summary>
    /// Carries a server's id and name beside the role columns; Deconstruct returns a list of these
    /// as a server's roles.
    /// </summary>
    public sealed class ServerRoleServers_Extended : IServerRole
    {
        public int ServerRole_Id { get; set; }
        public string ServerRole_Name { get; set; }
        public int? Raft_Id { get; set; }
        public string CollectOperations_Csv { get; set; }
        public int Server_Id { get; set; }
        public string Server_Name { get; set; }
    }

    /// <summary>
    /// Only the two ids, with none of the names the extended shape carries.
    /// </summary>
    public sealed class ServerRoleServers_Slim
    {
        public int ServerRole_Id { get; set; }
        public int Server_Id { get; set; }
    }

    public sealed class ServerRolesEnvironments_Merged
    {
        public int ServerRole_Id { get; set; }
        public string ServerRole_Name { get; set; }
        public int Environment_Id { get; set; }
        public string Environment_Name { get; set; }
    }

    public sealed class ServerRoles_Extended : IServerRole
    {
        public int ServerRole_Id { get; set; }
        public string ServerRole_Name { get; set; }
        public string Description_Text { get; set; }
        public int? Raft_Id { get; set; }
        public string Raft_Name { get; set; }
        public string CollectOperations_Csv { get; set; }
        public int Server_Count { get; set; }
        public int? LatestRemediation_Execution_Id { get; set; }
    }

    public sealed class ServerRoles_Slim : IServerRole
    {
        public int ServerRole_Id { get; set; }
        public string ServerRole_Name { get; set; }
        public int? Raft_Id { get; set; }
        public string CollectOperations_Csv { get; set; }
    }

    /// <summary>
    /// Deconstruct takes only the first of these from a server query result, and gives null when
    /// there is none.
    /// </summary>
    public sealed class Servers_Extended : IServer
    {
        public int Server_Id { get; set; }
        public string Server_Name { get; set; }
        public string RoutineConfigurationUsage_Code { get; set; }
        public string Agent_Configuration { get; set; }
        public string Agent_Version { get; set; }
        /// <summary>
        /// Declared bool, while most flags in these rows are YNIndicator, so copying between the
        /// two kinds needs a conversion.
        /// </summary>
        public bool Active_Indicator { get; set; }
        public string CollectOperations_Csv { get; set; }
        public string ServerStatus_Code { get; set; }
        public string ServerInformation_Configuration { get; set; }
        public DateTime? StatusUpdated_Date { get; set; }
        public int? LatestCollection_Execution_Id { get; set; }
        public int? LatestRemediation_Execution_Id { get; set; }
    }

    public sealed class Servers_Slim : IServer
    {
        public int Server_Id { get; set; }
        public string Server_Name { get; set; }
        public string Agent_Configuration { get; set; }
        public string Agent_Version { get; set; }
        public bool Active_Indicator { get; set; }
        public string ServerStatus_Code { get; set; }
    }

    public sealed class Tasks
    {
        public int Task_Id { get; set; }
        public string Task_Name { get; set; }
        public string Task_Description { get; set; }
        public YNIndicator EnvironmentScopable_Indicator { get; set; }
    }

    public sealed class TemporaryFiles
    {
        public string File_Name { get; set; }
        public byte[] Content_Bytes { get; set; }
        public DateTime Created_Date { get; set; }
    }

    public sealed class UserConfiguration
    {
        public string User_Name { get; set; }
        public string Key_Name { get; set; }
        public string Value_Text { get; set; }
    }

    public sealed class UserDirectories
    {
        public int UserDirectory_Id { get; set; }
        public string UserDirectory_Name { get; set; }
        public string UserDirectory_Configuration { get; set; }
    }

    public sealed class UserGroups
    {
        public string User_Name { get; set; }
        public string Group_Name { get; set; }
    }

    public sealed class Users
    {
        public string User_Name { get; set; }
        public string Display_Name { get; set; }
        public string Email_Address { get; set; }
        public byte[] Password_Bytes { get; set; }
        public byte[] Salt_Bytes { get; set; }
        public YNIndicator ChangePasswordOnLogin_Indicator { get; set; }
    }

    public sealed class Variables
    {
        public int Variable_Id { get; set; }
        public string Variable_Name { get; set; }
        public string ValueType_Code { get; set; }
        public byte[] Variable_Value { get; set; }
        /// <summary>
        /// Server, environment and role ids are all nullable, so a variable row can have any of
        /// them unset.
        /// </summary>
        public int? Server_Id { get; set; }
        public string Server_Name { get; set; }
        public int? Environment_Id { get; set; }
        public string Environment_Name { get; set; }
        public int? ServerRole_Id { get; set; }
        public string ServerRole_Name { get; set; }
        /// <summary>
        /// Plain bool flags, unlike the YNIndicator flags used by most other rows.
        /// </summary>
        public bool Sensitive_Indicator { get; set; }
        public bool EvaluateVariables_Indicator { get; set; }
    }
}

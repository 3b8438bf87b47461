/*
 * Exposes data operations for security roles, servers, server roles, packages, temporary files,
 * user configuration, user directories, and users and groups as static members of the partial DB
 * class. Each member forwards its arguments, unchanged and in declared order, to the member of the
 * same name on Context.Default. The wrappers hold no state of their own. The only thing they share
 * is Context.Default, so whatever that property yields decides which data source every call
 * reaches. Synchronous members that return row lists call ToList on Context's result, while their
 * Async twins return Context's task as is.
 */
namespace Privobex.Otter.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;
    using System.Threading.Tasks;
    using Privobex.Data;
    using Inedo.Serialization;

    public static partial class DB
    {
        /// <summary>
        /// The method is not marked async, so the Task comes straight from Context.Default. An
        /// exception that Context throws before it creates its task surfaces at this call, not when
        /// the task is awaited. The nullable int inside the task is Context's value, unchanged.
        /// </summary>
        public static System.Threading.Tasks.Task<System.Nullable<int>> Security_CreateOrUpdateRoleAsync(System.Nullable<int> Role_Id, string Role_Name, string Role_Description, string Tasks_Csv)
            => Context.Default.Security_CreateOrUpdateRoleAsync(Role_Id, Role_Name, Role_Description, Tasks_Csv);

        /// <summary>
        /// Role_Id is passed through even when it is null. This wrapper neither checks nor rejects
        /// it, so how a null or unknown id is handled rests wholly with Context.
        /// </summary>
        public static void Security_DeleteRole(System.Nullable<int> Role_Id)
            => Context.Default.Security_DeleteRole(Role_Id);

        /// <summary>
        /// Uses the same pass-through rule as Security_DeleteRole. Awaiting the returned Task is
        /// the only way a caller sees whether the delete finished or failed.
        /// </summary>
        public static System.Threading.Tasks.Task Security_DeleteRoleAsync(System.Nullable<int> Role_Id)
            => Context.Default.Security_DeleteRoleAsync(Role_Id);

        /// <summary>
        /// The compiler applies the null default for Role_Id at each call to this method and then
        /// passes it explicitly, so any default Context declares for that parameter is never used
        /// through this wrapper. Tasks_Csv is handed over as one string and is not split here.
        /// </summary>
        public static System.Nullable<int> Security_GetOrAddAnonymousRole(string Tasks_Csv, System.Nullable<int> Role_Id = null)
            => Context.Default.Security_GetOrAddAnonymousRole(Tasks_Csv, Role_Id);

        /// <summary>
        /// Takes the same arguments and defaults as the synchronous form. The caller receives
        /// Context's task and its nullable int without any change.
        /// </summary>
        public static System.Threading.Tasks.Task<System.Nullable<int>> Security_GetOrAddAnonymousRoleAsync(string Tasks_Csv, System.Nullable<int> Role_Id = null)
            => Context.Default.Security_GetOrAddAnonymousRoleAsync(Tasks_Csv, Role_Id);

        /// <summary>
        /// ToList reads Context's whole result into a new List before returning, so the caller gets
        /// a list it can index and iterate more than once. If the result has no rows, the caller
        /// gets an empty list.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.Privileges_Extended> Security_GetPrivileges(System.Nullable<int> UserDirectory_Id, string PrincipalType_Code = null)
            => Context.Default.Security_GetPrivileges(UserDirectory_Id, PrincipalType_Code).ToList();

        /// <summary>
        /// Context already supplies an IList inside the task, so no ToList is applied. The caller
        /// gets the list Context built, not a fresh copy made by this wrapper.
        /// </summary>
        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.Privileges_Extended>> Security_GetPrivilegesAsync(System.Nullable<int> UserDirectory_Id, string PrincipalType_Code = null)
            => Context.Default.Security_GetPrivilegesAsync(UserDirectory_Id, PrincipalType_Code);

        /// <summary>
        /// Returns Context's DB.Outputs.Security_GetRole object directly. Unlike the list-returning
        /// members, there is no ToList step here.
        /// </summary>
        public static DB.Outputs.Security_GetRole Security_GetRole(System.Nullable<int> Role_Id)
            => Context.Default.Security_GetRole(Role_Id);

        /// <summary>
        /// Mirrors Security_GetRole, returning Context's task for the DB.Outputs.Security_GetRole
        /// object without awaiting it.
        /// </summary>
        public static System.Threading.Tasks.Task<DB.Outputs.Security_GetRole> Security_GetRoleAsync(System.Nullable<int> Role_Id)
            => Context.Default.Security_GetRoleAsync(Role_Id);
        /// <summary>
        /// IncludeAnonymous_Indicator defaults to null, and null is forwarded as is rather than
        /// being turned into a YNIndicator value. What a missing indicator selects is left to
        /// Context.
        /// </summary>
        public static DB.Outputs.Security_GetRoles Security_GetRoles(System.Nullable<Privobex.Data.YNIndicator> IncludeAnonymous_Indicator = null)
            => Context.Default.Security_GetRoles(IncludeAnonymous_Indicator);

        /// <summary>
        /// Takes the same optional indicator as Security_GetRoles and returns Context's task for
        /// the DB.Outputs.Security_GetRoles result unchanged.
        /// </summary>
        public static System.Threading.Tasks.Task<DB.Outputs.Security_GetRoles> Security_GetRolesAsync(System.Nullable<Privobex.Data.YNIndicator> IncludeAnonymous_Indicator = null)
            => Context.Default.Security_GetRolesAsync(IncludeAnonymous_Indicator);

        /// <summary>
        /// Takes no arguments. ToList copies the rows into a new List, so adding to or removing
        /// from that list leaves Context's sequence untouched. The row objects themselves are
        /// shared, not cloned.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.Tasks> Security_GetTasks()
            => Context.Default.Security_GetTasks().ToList();

        /// <summary>
        /// Returns Context's task for an IList of Tables.Tasks. Because the method is not async, no
        /// extra state machine wraps that task.
        /// </summary>
        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.Tasks>> Security_GetTasksAsync()
            => Context.Default.Security_GetTasksAsync();

        /// <summary>
        /// GroupNames_Csv is forwarded as a single string. The wrapper does not split, trim or
        /// de-duplicate it, so a value such as "a,a" reaches Context exactly as written.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.Privileges_Extended> Security_GetUserPrivileges(System.Nullable<int> UserDirectory_Id, string User_Name, string GroupNames_Csv)
            => Context.Default.Security_GetUserPrivileges(UserDirectory_Id, User_Name, GroupNames_Csv).ToList();

        /// <summary>
        /// Passes the same three values as the synchronous form, in the same order, and returns the
        /// list task from Context directly.
        /// </summary>
        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.Privileges_Extended>> Security_GetUserPrivilegesAsync(System.Nullable<int> UserDirectory_Id, string User_Name, string GroupNames_Csv)
            => Context.Default.Security_GetUserPrivilegesAsync(UserDirectory_Id, User_Name, GroupNames_Csv);

        /// <summary>
        /// The result is void, so a caller of this synchronous form learns of a failure only
        /// through an exception raised by Context.
        /// </summary>
        public static void Security_RemovePrivilege(System.Nullable<int> Privilege_Id)
            => Context.Default.Security_RemovePrivilege(Privilege_Id);

        /// <summary>
        /// Any failure of the removal shows up through the returned Task, except an exception
        /// Context throws before that task exists.
        /// </summary>
        public static System.Threading.Tasks.Task Security_RemovePrivilegeAsync(System.Nullable<int> Privilege_Id)
            => Context.Default.Security_RemovePrivilegeAsync(Privilege_Id);

        /// <summary>
        /// The three lookup values go to Context in declared order: Server_Id, then the type name,
        /// then the key name. Swapping the two string arguments at a call site still compiles but
        /// asks for a different configuration.
        /// </summary>
        public static Tables.ServerConfigurations_Extended ServerConfigurations_GetConfiguration(System.Nullable<int> Server_Id, string ServerConfigurationType_Name, string ServerConfigurationKey_Name)
            => Context.Default.ServerConfigurations_GetConfiguration(Server_Id, ServerConfigurationType_Name, ServerConfigurationKey_Name);

        /// <summary>
        /// Returns Context's task for one Tables.ServerConfigurations_Extended row. No ToList is
        /// needed because the result is a single object.
        /// </summary>
        public static System.Threading.Tasks.Task<Tables.ServerConfigurations_Extended> ServerConfigurations_GetConfigurationAsync(System.Nullable<int> Server_Id, string ServerConfigurationType_Name, string ServerConfigurationKey_Name)
            => Context.Default.ServerConfigurations_GetConfigurationAsync(Server_Id, ServerConfigurationType_Name, ServerConfigurationKey_Name);

        /// <summary>
        /// Both filters default to null and are forwarded even when unset. For example,
        /// ServerContainers_GetContainers(5) sends Server_Id 5 and Container_Name null.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.ServerContainers_Extended> ServerContainers_GetContainers(System.Nullable<int> Server_Id = null, string Container_Name = null)
            => Context.Default.ServerContainers_GetContainers(Server_Id, Container_Name).ToList();

        /// <summary>
        /// Applies the same filter defaults as the synchronous form. The list inside the task comes
        /// from Context, not from ToList.
        /// </summary>
        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.ServerContainers_Extended>> ServerContainers_GetContainersAsync(System.Nullable<int> Server_Id = null, string Container_Name = null)
            => Context.Default.ServerContainers_GetContainersAsync(Server_Id, Container_Name);

        /// <summary>
        /// The IEnumerable of ServerContainerConfigurationEntry is passed on without being
        /// enumerated here. A lazily built sequence is therefore evaluated only when Context reads
        /// it, and the wrapper adds no materialisation of its own.
        /// </summary>
        public static void ServerContainers_RecordConfiguration(System.Nullable<int> Server_Id, System.Nullable<int> Execution_Id, System.Collections.Generic.IEnumerable<Privobex.Otter.Data.TableTypes.ServerContainerConfigurationEntry> ServerContainerConfigurationEntry_Table)
            => Context.Default.ServerContainers_RecordConfiguration(Server_Id, Execution_Id, ServerContainerConfigurationEntry_Table);

        /// <summary>
        /// Hands the entry sequence and both ids to Context and returns its Task. The sequence
        /// should stay valid until that task completes, since this wrapper does not copy it.
        /// </summary>
        public static System.Threading.Tasks.Task ServerContainers_RecordConfigurationAsync(System.Nullable<int> Server_Id, System.Nullable<int> Execution_Id, System.Collections.Generic.IEnumerable<Privobex.Otter.Data.TableTypes.ServerContainerConfigurationEntry> ServerContainerConfigurationEntry_Table)
            => Context.Default.ServerContainers_RecordConfigurationAsync(Server_Id, Execution_Id, ServerContainerConfigurationEntry_Table);

        /// <summary>
        /// Only PackageDetails_Xml, the last of the eight parameters, is optional. The seven ahead
        /// of it must all be supplied, and the XML travels as a plain string with no parsing here.
        /// </summary>
        public static void ServerPackages_CreateOrUpdatePackage(System.Nullable<int> Server_Id, string PackageType_Name, string Package_Name, string Package_Version, System.Nullable<int> CollectedOn_Execution_Id, string Url_Text, System.Nullable<int> CollectedFor_ServerRole_Id, string PackageDetails_Xml = null)
            => Context.Default.ServerPackages_CreateOrUpdatePackage(Server_Id, PackageType_Name, Package_Name, Package_Version, CollectedOn_Execution_Id, Url_Text, CollectedFor_ServerRole_Id, PackageDetails_Xml);

        /// <summary>
        /// Takes the same eight arguments as the synchronous form. It returns Context's Task, so
        /// the write may still be pending when this method returns.
        /// </summary>
        public static System.Threading.Tasks.Task ServerPackages_CreateOrUpdatePackageAsync(System.Nullable<int> Server_Id, string PackageType_Name, string Package_Name, string Package_Version, System.Nullable<int> CollectedOn_Execution_Id, string Url_Text, System.Nullable<int> CollectedFor_ServerRole_Id, string PackageDetails_Xml = null)
            => Context.Default.ServerPackages_CreateOrUpdatePackageAsync(Server_Id, PackageType_Name, Package_Name, Package_Version, CollectedOn_Execution_Id, Url_Text, CollectedFor_ServerRole_Id, PackageDetails_Xml);

        /// <summary>
        /// Every filter is optional, so a bare ServerPackages_DeletePackages() call sends four
        /// nulls to Context. How that all-null call is scoped is decided there, not in this
        /// wrapper.
        /// </summary>
        public static void ServerPackages_DeletePackages(System.Nullable<int> Server_Id = null, string PackageType_Name = null, string Package_Name = null, string Package_Version = null)
            => Context.Default.ServerPackages_DeletePackages(Server_Id, PackageType_Name, Package_Name, Package_Version);

        /// <summary>
        /// Sends four nulls when called with no arguments, just like the synchronous form, and
        /// returns Context's Task unawaited.
        /// </summary>
        public static System.Threading.Tasks.Task ServerPackages_DeletePackagesAsync(System.Nullable<int> Server_Id = null, string PackageType_Name = null, string Package_Name = null, string Package_Version = null)
            => Context.Default.ServerPackages_DeletePackagesAsync(Server_Id, PackageType_Name, Package_Name, Package_Version);

        /// <summary>
        /// Takes the same four optional filters as the delete call. ToList reads every matching row
        /// into memory before returning.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.ServerPackages_Extended> ServerPackages_GetPackages(System.Nullable<int> Server_Id = null, string PackageType_Name = null, string Package_Name = null, string Package_Version = null)
            => Context.Default.ServerPackages_GetPackages(Server_Id, PackageType_Name, Package_Name, Package_Version).ToList();

        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.ServerPackages_Extended>> ServerPackages_GetPackagesAsync(System.Nullable<int> Server_Id = null, string PackageType_Name = null, string Package_Name = null, string Package_Version = null)
            => Context.Default.ServerPackages_GetPackagesAsync(Server_Id, PackageType_Name, Package_Name, Package_Version);

        /// <summary>
        /// ServerRole_Id is the last optional parameter. A caller that wants to set it while
        /// skipping the others must use a named argument, for example ServerRole_Id: 7.
        /// </summary>
        public static System.Nullable<int> ServerRoles_CreateOrUpdateServerRole(string ServerRole_Name, string Description_Text = null, System.Nullable<int> Raft_Id = null, string ServerIds_Csv = null, string DependsOnServerRoleIds_Csv = null, string CollectOperations_Csv = null, System.Nullable<int> ServerRole_Id = null)
            => Context.Default.ServerRoles_CreateOrUpdateServerRole(ServerRole_Name, Description_Text, Raft_Id, ServerIds_Csv, DependsOnServerRoleIds_Csv, CollectOperations_Csv, ServerRole_Id);

        /// <summary>
        /// Has the same parameter order and defaults as the synchronous form. The nullable int id
        /// comes back inside Context's task unchanged.
        /// </summary>
        public static System.Threading.Tasks.Task<System.Nullable<int>> ServerRoles_CreateOrUpdateServerRoleAsync(string ServerRole_Name, string Description_Text = null, System.Nullable<int> Raft_Id = null, string ServerIds_Csv = null, string DependsOnServerRoleIds_Csv = null, string CollectOperations_Csv = null, System.Nullable<int> ServerRole_Id = null)
            => Context.Default.ServerRoles_CreateOrUpdateServerRoleAsync(ServerRole_Name, Description_Text, Raft_Id, ServerIds_Csv, DependsOnServerRoleIds_Csv, CollectOperations_Csv, ServerRole_Id);

        /// <summary>
        /// The ServerRole_Id is forwarded without any existence check, and the call returns
        /// nothing.
        /// </summary>
        public static void ServerRoles_DeleteServerRole(System.Nullable<int> ServerRole_Id)
            => Context.Default.ServerRoles_DeleteServerRole(ServerRole_Id);

        public static System.Threading.Tasks.Task ServerRoles_DeleteServerRoleAsync(System.Nullable<int> ServerRole_Id)
            => Context.Default.ServerRoles_DeleteServerRoleAsync(ServerRole_Id);

        /// <summary>
        /// Returns ServerRoleServers_Slim rows. ToList forces the whole set to be read before the
        /// method returns, so every row is held in memory at once.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.ServerRoleServers_Slim> ServerRoles_GetAllServerRoleServers()
            => Context.Default.ServerRoles_GetAllServerRoleServers().ToList();

        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.ServerRoleServers_Slim>> ServerRoles_GetAllServerRoleServersAsync()
            => Context.Default.ServerRoles_GetAllServerRoleServersAsync();

        /// <summary>
        /// Both lookup keys are optional and both are forwarded. If a caller gives both an id and a
        /// name, this wrapper does not check that they agree.
        /// </summary>
        public static Tables.ServerRoles_Extended ServerRoles_GetServerRole(System.Nullable<int> ServerRole_Id = null, string ServerRole_Name = null)
            => Context.Default.ServerRoles_GetServerRole(ServerRole_Id, ServerRole_Name);

        public static System.Threading.Tasks.Task<Tables.ServerRoles_Extended> ServerRoles_GetServerRoleAsync(System.Nullable<int> ServerRole_Id = null, string ServerRole_Name = null)
            => Context.Default.ServerRoles_GetServerRoleAsync(ServerRole_Id, ServerRole_Name);

        /// <summary>
        /// ServerRole_Id defaults to null and is forwarded as null when omitted. The rows are then
        /// copied into a List.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.ServerRoleDependencies_Extended> ServerRoles_GetServerRoleDependencies(System.Nullable<int> ServerRole_Id = null)
            => Context.Default.ServerRoles_GetServerRoleDependencies(ServerRole_Id).ToList();

        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.ServerRoleDependencies_Extended>> ServerRoles_GetServerRoleDependenciesAsync(System.Nullable<int> ServerRole_Id = null)
            => Context.Default.ServerRoles_GetServerRoleDependenciesAsync(ServerRole_Id);

        /// <summary>
        /// Takes no arguments and returns Extended rows, materialised by ToList.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.ServerRoles_Extended> ServerRoles_GetServerRoles()
            => Context.Default.ServerRoles_GetServerRoles().ToList();

        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.ServerRoles_Extended>> ServerRoles_GetServerRolesAsync()
            => Context.Default.ServerRoles_GetServerRolesAsync();

        /// <summary>
        /// Environment_Id comes before ServerRole_Id, and both are nullable ints. A positional call
        /// such as (3, null) fills Environment_Id, so named arguments avoid mixing the two up.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.ServerRolesEnvironments_Merged> ServerRoles_GetServerRolesEnvironments(System.Nullable<int> Environment_Id = null, System.Nullable<int> ServerRole_Id = null)
            => Context.Default.ServerRoles_GetServerRolesEnvironments(Environment_Id, ServerRole_Id).ToList();

        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.ServerRolesEnvironments_Merged>> ServerRoles_GetServerRolesEnvironmentsAsync(System.Nullable<int> Environment_Id = null, System.Nullable<int> ServerRole_Id = null)
            => Context.Default.ServerRoles_GetServerRolesEnvironmentsAsync(Environment_Id, ServerRole_Id);

        /// <summary>
        /// ServerRoleIds_Csv is a required string. It is not parsed into numbers here, so a
        /// malformed entry reaches Context unchanged.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.Servers_Extended> ServerRoles_GetServerRoleServers(string ServerRoleIds_Csv)
            => Context.Default.ServerRoles_GetServerRoleServers(ServerRoleIds_Csv).ToList();

        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.Servers_Extended>> ServerRoles_GetServerRoleServersAsync(string ServerRoleIds_Csv)
            => Context.Default.ServerRoles_GetServerRoleServersAsync(ServerRoleIds_Csv);

        /// <summary>
        /// Differs from ServerRoles_GetServerRoles only in its row type, Tables.ServerRoles_Slim
        /// instead of ServerRoles_Extended. It is materialised with ToList in the same way.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.ServerRoles_Slim> ServerRoles_GetServerRolesSlim()
            => Context.Default.ServerRoles_GetServerRolesSlim().ToList();

        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.ServerRoles_Slim>> ServerRoles_GetServerRolesSlimAsync()
            => Context.Default.ServerRoles_GetServerRolesSlimAsync();

        /// <summary>
        /// Environment_Id is optional and forwarded as null when omitted. The Extended rows are
        /// copied into a List.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.ServerRoles_Extended> ServerRoles_SearchServerRoles(System.Nullable<int> Environment_Id = null)
            => Context.Default.ServerRoles_SearchServerRoles(Environment_Id).ToList();

        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.ServerRoles_Extended>> ServerRoles_SearchServerRolesAsync(System.Nullable<int> Environment_Id = null)
            => Context.Default.ServerRoles_SearchServerRolesAsync(Environment_Id);

        /// <summary>
        /// Server_Name and RoutineConfigurationUsage_Code are required and the other six parameters
        /// are optional. Active_Indicator is a nullable YNIndicator, so passing null is distinct
        /// from passing any YNIndicator value.
        /// </summary>
        public static System.Nullable<int> Servers_CreateOrUpdateServer(string Server_Name, string RoutineConfigurationUsage_Code, string ServerRoleIds_Csv = null, string EnvironmentIds_Csv = null, string Agent_Configuration = null, System.Nullable<Privobex.Data.YNIndicator> Active_Indicator = null, string CollectOperations_Csv = null, System.Nullable<int> Server_Id = null)
            => Context.Default.Servers_CreateOrUpdateServer(Server_Name, RoutineConfigurationUsage_Code, ServerRoleIds_Csv, EnvironmentIds_Csv, Agent_Configuration, Active_Indicator, CollectOperations_Csv, Server_Id);

        /// <summary>
        /// Keeps the same eight-parameter order as the synchronous form. Server_Id is last, so
        /// named arguments are needed to set it alone.
        /// </summary>
        public static System.Threading.Tasks.Task<System.Nullable<int>> Servers_CreateOrUpdateServerAsync(string Server_Name, string RoutineConfigurationUsage_Code, string ServerRoleIds_Csv = null, string EnvironmentIds_Csv = null, string Agent_Configuration = null, System.Nullable<Privobex.Data.YNIndicator> Active_Indicator = null, string CollectOperations_Csv = null, System.Nullable<int> Server_Id = null)
            => Context.Default.Servers_CreateOrUpdateServerAsync(Server_Name, RoutineConfigurationUsage_Code, ServerRoleIds_Csv, EnvironmentIds_Csv, Agent_Configuration, Active_Indicator, CollectOperations_Csv, Server_Id);

        /// <summary>
        /// Forwards Server_Id unchanged and returns nothing, so a failure surfaces only as an
        /// exception.
        /// </summary>
        public static void Servers_DeleteServer(System.Nullable<int> Server_Id)
            => Context.Default.Servers_DeleteServer(Server_Id);

        public static System.Threading.Tasks.Task Servers_DeleteServerAsync(System.Nullable<int> Server_Id)
            => Context.Default.Servers_DeleteServerAsync(Server_Id);

        /// <summary>
        /// Returns a DB.Outputs.Servers_GetServer object rather than a Tables row. Either key, or
        /// both, is passed through unchanged.
        /// </summary>
        public static DB.Outputs.Servers_GetServer Servers_GetServer(System.Nullable<int> Server_Id = null, string Server_Name = null)
            => Context.Default.Servers_GetServer(Server_Id, Server_Name);

        public static System.Threading.Tasks.Task<DB.Outputs.Servers_GetServer> Servers_GetServerAsync(System.Nullable<int> Server_Id = null, string Server_Name = null)
            => Context.Default.Servers_GetServerAsync(Server_Id, Server_Name);

        /// <summary>
        /// Server_Id has no default and must be given, even as null. The ServerRoles_Slim rows are
        /// copied into a List.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.ServerRoles_Slim> Servers_GetServerRoles(System.Nullable<int> Server_Id)
            => Context.Default.Servers_GetServerRoles(Server_Id).ToList();

        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.ServerRoles_Slim>> Servers_GetServerRolesAsync(System.Nullable<int> Server_Id)
            => Context.Default.Servers_GetServerRolesAsync(Server_Id);

        /// <summary>
        /// IncludeInactive_Indicator defaults to null and is forwarded as is. The Extended rows are
        /// read fully into a List.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.Servers_Extended> Servers_GetServers(System.Nullable<Privobex.Data.YNIndicator> IncludeInactive_Indicator = null)
            => Context.Default.Servers_GetServers(IncludeInactive_Indicator).ToList();

        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.Servers_Extended>> Servers_GetServersAsync(System.Nullable<Privobex.Data.YNIndicator> IncludeInactive_Indicator = null)
            => Context.Default.Servers_GetServersAsync(IncludeInactive_Indicator);

        /// <summary>
        /// ServerRole_Name is required and passed as written. This wrapper applies no case or
        /// whitespace handling.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.Servers_Extended> Servers_GetServersByRoleName(string ServerRole_Name)
            => Context.Default.Servers_GetServersByRoleName(ServerRole_Name).ToList();

        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.Servers_Extended>> Servers_GetServersByRoleNameAsync(string ServerRole_Name)
            => Context.Default.Servers_GetServersByRoleNameAsync(ServerRole_Name);

        /// <summary>
        /// Returns one Tables.Servers_Slim row with no ToList step. Both lookup keys are optional.
        /// </summary>
        public static Tables.Servers_Slim Servers_GetServerSlim(System.Nullable<int> Server_Id = null, string Server_Name = null)
            => Context.Default.Servers_GetServerSlim(Server_Id, Server_Name);

        public static System.Threading.Tasks.Task<Tables.Servers_Slim> Servers_GetServerSlimAsync(System.Nullable<int> Server_Id = null, string Server_Name = null)
            => Context.Default.Servers_GetServerSlimAsync(Server_Id, Server_Name);

        /// <summary>
        /// Uses the same optional indicator as Servers_GetServers but returns Slim rows, also
        /// materialised by ToList.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.Servers_Slim> Servers_GetServersSlim(System.Nullable<Privobex.Data.YNIndicator> IncludeInactive_Indicator = null)
            => Context.Default.Servers_GetServersSlim(IncludeInactive_Indicator).ToList();

        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.Servers_Slim>> Servers_GetServersSlimAsync(System.Nullable<Privobex.Data.YNIndicator> IncludeInactive_Indicator = null)
            => Context.Default.Servers_GetServersSlimAsync(IncludeInactive_Indicator);

        /// <summary>
        /// LimitToRoleIds_Csv has no default, so callers must pass it explicitly, even as null. The
        /// entry table is forwarded without being enumerated.
        /// </summary>
        public static void Servers_RecordConfiguration(System.Nullable<int> Server_Id, System.Nullable<int> Execution_Id, string LimitToRoleIds_Csv, System.Collections.Generic.IEnumerable<Privobex.Otter.Data.TableTypes.ServerConfigurationEntry> ServerConfigurationEntry_Table)
            => Context.Default.Servers_RecordConfiguration(Server_Id, Execution_Id, LimitToRoleIds_Csv, ServerConfigurationEntry_Table);

        /// <summary>
        /// Passes the same four arguments as the synchronous form and returns Context's Task. The
        /// entry sequence is not copied, so it should stay readable until the task completes.
        /// </summary>
        public static System.Threading.Tasks.Task Servers_RecordConfigurationAsync(System.Nullable<int> Server_Id, System.Nullable<int> Execution_Id, string LimitToRoleIds_Csv, System.Collections.Generic.IEnumerable<Privobex.Otter.Data.TableTypes.ServerConfigurationEntry> ServerConfigurationEntry_Table)
            => Context.Default.Servers_RecordConfigurationAsync(Server_Id, Execution_Id, LimitToRoleIds_Csv, ServerConfigurationEntry_Table);

        /// <summary>
        /// All five filters are optional: two are ids and three are comma-separated name strings
        /// passed unsplit. The result is a DB.Outputs object rather than a list.
        /// </summary>
        public static DB.Outputs.Servers_SearchServers Servers_SearchServers(System.Nullable<int> Has_ServerRole_Id = null, System.Nullable<int> In_Environment_Id = null, string Server_NamesCsv = null, string Has_ServerRole_NamesCsv = null, string In_Environment_NamesCsv = null)
            => Context.Default.Servers_SearchServers(Has_ServerRole_Id, In_Environment_Id, Server_NamesCsv, Has_ServerRole_NamesCsv, In_Environment_NamesCsv);

        public static System.Threading.Tasks.Task<DB.Outputs.Servers_SearchServers> Servers_SearchServersAsync(System.Nullable<int> Has_ServerRole_Id = null, System.Nullable<int> In_Environment_Id = null, string Server_NamesCsv = null, string Has_ServerRole_NamesCsv = null, string In_Environment_NamesCsv = null)
            => Context.Default.Servers_SearchServersAsync(Has_ServerRole_Id, In_Environment_Id, Server_NamesCsv, Has_ServerRole_NamesCsv, In_Environment_NamesCsv);

        /// <summary>
        /// ServerStatus_Code is required. Agent_Version and ServerInformation_Configuration default
        /// to null and are sent as null when omitted.
        /// </summary>
        public static void Servers_UpdateServerStatus(System.Nullable<int> Server_Id, string ServerStatus_Code, string Agent_Version = null, string ServerInformation_Configuration = null)
            => Context.Default.Servers_UpdateServerStatus(Server_Id, ServerStatus_Code, Agent_Version, ServerInformation_Configuration);

        public static System.Threading.Tasks.Task Servers_UpdateServerStatusAsync(System.Nullable<int> Server_Id, string ServerStatus_Code, string Agent_Version = null, string ServerInformation_Configuration = null)
            => Context.Default.Servers_UpdateServerStatusAsync(Server_Id, ServerStatus_Code, Agent_Version, ServerInformation_Configuration);

        /// <summary>
        /// Takes no arguments. The IndexStatistics rows are read into a List before returning.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.IndexStatistics> System_GetIndexStatistics()
            => Context.Default.System_GetIndexStatistics().ToList();

        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.IndexStatistics>> System_GetIndexStatisticsAsync()
            => Context.Default.System_GetIndexStatisticsAsync();

        /// <summary>
        /// File_Name is the only value passed. No name or path check happens in this wrapper.
        /// </summary>
        public static void TemporaryFiles_DeleteFile(string File_Name)
            => Context.Default.TemporaryFiles_DeleteFile(File_Name);

        public static System.Threading.Tasks.Task TemporaryFiles_DeleteFileAsync(string File_Name)
            => Context.Default.TemporaryFiles_DeleteFileAsync(File_Name);

        /// <summary>
        /// Returns every Tables.TemporaryFiles row Context yields, copied into a List.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.TemporaryFiles> TemporaryFiles_GetFiles()
            => Context.Default.TemporaryFiles_GetFiles().ToList();

        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.TemporaryFiles>> TemporaryFiles_GetFilesAsync()
            => Context.Default.TemporaryFiles_GetFilesAsync();

        /// <summary>
        /// The byte array reference is handed to Context as is, and this wrapper makes no copy of
        /// Content_Bytes.
        /// </summary>
        public static void TemporaryFiles_WriteFile(string File_Name, byte[] Content_Bytes)
            => Context.Default.TemporaryFiles_WriteFile(File_Name, Content_Bytes);

        /// <summary>
        /// The returned task may still be pending when this method returns, and Content_Bytes is
        /// not copied here. Whether later edits to the array affect the write therefore depends on
        /// Context.
        /// </summary>
        public static System.Threading.Tasks.Task TemporaryFiles_WriteFileAsync(string File_Name, byte[] Content_Bytes)
            => Context.Default.TemporaryFiles_WriteFileAsync(File_Name, Content_Bytes);

        /// <summary>
        /// User_Name defaults to null and is forwarded as null when omitted. The rows are
        /// materialised with ToList.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.UserConfiguration> UserConfiguration_GetUserConfiguration(string User_Name = null)
            => Context.Default.UserConfiguration_GetUserConfiguration(User_Name).ToList();

        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.UserConfiguration>> UserConfiguration_GetUserConfigurationAsync(string User_Name = null)
            => Context.Default.UserConfiguration_GetUserConfigurationAsync(User_Name);

        /// <summary>
        /// Value_Text is accepted and forwarded even on this read. The wrapper gives it no meaning
        /// of its own and returns Context's string unchanged.
        /// </summary>
        public static string UserConfiguration_GetValue(string User_Name, string Key_Name, string Value_Text = null)
            => Context.Default.UserConfiguration_GetValue(User_Name, Key_Name, Value_Text);

        public static System.Threading.Tasks.Task<string> UserConfiguration_GetValueAsync(string User_Name, string Key_Name, string Value_Text = null)
            => Context.Default.UserConfiguration_GetValueAsync(User_Name, Key_Name, Value_Text);

        /// <summary>
        /// Returns the string Context produces for the set operation, with no change by this
        /// wrapper.
        /// </summary>
        public static string UserConfiguration_SetValue(string User_Name, string Key_Name, string Value_Text = null)
            => Context.Default.UserConfiguration_SetValue(User_Name, Key_Name, Value_Text);

        public static System.Threading.Tasks.Task<string> UserConfiguration_SetValueAsync(string User_Name, string Key_Name, string Value_Text = null)
            => Context.Default.UserConfiguration_SetValueAsync(User_Name, Key_Name, Value_Text);

        /// <summary>
        /// UserDirectory_Configuration is a required string passed through unparsed.
        /// UserDirectory_Id defaults to null.
        /// </summary>
        public static System.Nullable<int> UserDirectories_CreateOrUpdateDirectory(string UserDirectory_Name, string UserDirectory_Configuration, System.Nullable<int> UserDirectory_Id = null)
            => Context.Default.UserDirectories_CreateOrUpdateDirectory(UserDirectory_Name, UserDirectory_Configuration, UserDirectory_Id);

        public static System.Threading.Tasks.Task<System.Nullable<int>> UserDirectories_CreateOrUpdateDirectoryAsync(string UserDirectory_Name, string UserDirectory_Configuration, System.Nullable<int> UserDirectory_Id = null)
            => Context.Default.UserDirectories_CreateOrUpdateDirectoryAsync(UserDirectory_Name, UserDirectory_Configuration, UserDirectory_Id);

        /// <summary>
        /// The directory id is forwarded unchecked, and the call returns nothing.
        /// </summary>
        public static void UserDirectories_DeleteDirectory(System.Nullable<int> UserDirectory_Id)
            => Context.Default.UserDirectories_DeleteDirectory(UserDirectory_Id);

        public static System.Threading.Tasks.Task UserDirectories_DeleteDirectoryAsync(System.Nullable<int> UserDirectory_Id)
            => Context.Default.UserDirectories_DeleteDirectoryAsync(UserDirectory_Id);

        /// <summary>
        /// Takes no arguments. The UserDirectories rows are copied into a List.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.UserDirectories> UserDirectories_GetDirectories()
            => Context.Default.UserDirectories_GetDirectories().ToList();

        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.UserDirectories>> UserDirectories_GetDirectoriesAsync()
            => Context.Default.UserDirectories_GetDirectoriesAsync();

        /// <summary>
        /// Users_Xml is passed as a raw string, with no XML parsing or validation here.
        /// </summary>
        public static void Users_CreateOrUpdateGroup(string Group_Name, string Users_Xml)
            => Context.Default.Users_CreateOrUpdateGroup(Group_Name, Users_Xml);

        public static System.Threading.Tasks.Task Users_CreateOrUpdateGroupAsync(string Group_Name, string Users_Xml)
            => Context.Default.Users_CreateOrUpdateGroupAsync(Group_Name, Users_Xml);

        /// <summary>
        /// ChangePasswordOnLogin_Indicator has no default, so every caller must supply it, possibly
        /// as null. Groups_Xml is forwarded as a raw string.
        /// </summary>
        public static void Users_CreateOrUpdateUser(string User_Name, string Display_Name, string Email_Address, string Groups_Xml, System.Nullable<Privobex.Data.YNIndicator> ChangePasswordOnLogin_Indicator)
            => Context.Default.Users_CreateOrUpdateUser(User_Name, Display_Name, Email_Address, Groups_Xml, ChangePasswordOnLogin_Indicator);

        public static System.Threading.Tasks.Task Users_CreateOrUpdateUserAsync(string User_Name, string Display_Name, string Email_Address, string Groups_Xml, System.Nullable<Privobex.Data.YNIndicator> ChangePasswordOnLogin_Indicator)
            => Context.Default.Users_CreateOrUpdateUserAsync(User_Name, Display_Name, Email_Address, Groups_Xml, ChangePasswordOnLogin_Indicator);

        /// <summary>
        /// The group is identified only by Group_Name, which is passed as written.
        /// </summary>
        public static void Users_DeleteGroup(string Group_Name)
            => Context.Default.Users_DeleteGroup(Group_Name);

        public static System.Threading.Tasks.Task Users_DeleteGroupAsync(string Group_Name)
            => Context.Default.Users_DeleteGroupAsync(Group_Name);

        /// <summary>
        /// The user is identified only by User_Name, which is forwarded without checks.
        /// </summary>
        public static void Users_DeleteUser(string User_Name)
            => Context.Default.Users_DeleteUser(User_Name);

        public static System.Threading.Tasks.Task Users_DeleteUserAsync(string User_Name)
            => Context.Default.Users_DeleteUserAsync(User_Name);

        /// <summary>
        /// Takes no arguments. The Groups rows are read fully into a List.
        /// </summary>
        public static System.Collections.Generic.IList<Tables.Groups> Users_GetGroups()
            => Context.Default.Users_GetGroups().ToList();

        public static System.Threading.Tasks.Task<System.Collections.Generic.IList<Tables.Groups>> Users_GetGroupsAsync()
            => Context.Default.Users_GetGroupsAsync();
        /// <summary>
        /// Returns Context's DB.Outputs.Users_GetUser object for the given name directly.
        /// </summary>
        public static DB.Outputs.Users_GetUser Users_GetUser(string User_Name)
            => Context.Default.Users_GetUser(User_Name);

        public static System.Threading.Tasks.Task<DB.Outputs.Users_GetUser> Users_GetUserAsync(string User_Name)
            => Context.Default.Users_GetUserAsync(User_Name);
        /// <summary>
        /// Takes no arguments and returns DB.Outputs.Users_GetUsers without ToList, since Context
        /// already yields that type.
        /// </summary>
        public static DB.Outputs.Users_GetUsers Users_GetUsers()
            => Context.Default.Users_GetUsers();
        /// <summary>
        /// Returns Context's task for the DB.Outputs.Users_GetUsers result unchanged.
        /// </summary>
        public static System.Threading.Tasks.Task<DB.Outputs.Users_GetUsers> Users_GetUsersAsync()
            => Context.Default.Users_GetUsersAsync();
    }
}

/*
 * Gives the Context typed methods that call named stored procedures for roles, privileges, tasks,
 * server configuration, containers, packages, server roles and servers. Each method builds its
 * arguments with the ArgFactory method of the same name and passes them to a Context helper chosen
 * by result shape: EnumerateTable or ExecuteTableAsync for row lists, ExecuteRow(Async) for one
 * row, ExecuteScalar(Async) for one value, and ExecuteNonQuery(Async) when nothing is read. Every
 * operation comes as a synchronous method and an awaitable twin that call the same procedure with
 * the same arguments. The three multi-result methods open a reader and walk its result sets in a
 * fixed order, filling one Outputs object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privobex.Data;
using Privobex.Otter.Data;

namespace Privobex.Otter.Data
{
    public static partial class DB
    {
        public sealed partial class Context
        {
            /// <summary>
            /// Runs Security_GetRole and reads two result sets into one Outputs.Security_GetRole:
            /// Roles first, then RoleTasks_Extended. The read order is tied to the order in which
            /// the procedure returns its sets. Swapping the two reads would map one set's columns
            /// onto the other set's type. The using block disposes the reader when the method
            /// returns or throws.
            /// </summary>
            public Outputs.Security_GetRole Security_GetRole(Int32? Role_Id)
            {
                // Role_Id is nullable and is forwarded unchanged. What a null selects is left to
                // the procedure.
                var args = ArgFactory.Security_GetRole(Role_Id);
                // Execute returns a wrapper whose Reader property exposes the underlying data
                // reader, which the steps below use to move between result sets.
                using (var reader = this.Execute("Security_GetRole", args))
                {
                    // ToList pulls every Roles row into memory before the reader is advanced, so
                    // this list can never pick up rows from the next set.
                    var results = new Outputs.Security_GetRole()
                    {
                        Roles = StrongDataReader.Read<Tables.Roles>(reader).ToList()
                    };

                    // Moves to the second result set. The bool that NextResult returns is ignored,
                    // so a missing second set is not detected at this point.
                    reader.Reader.NextResult();
                    // The second set becomes RoleTasks_Extended and is also materialized by ToList
                    // before any further advance.
                    results.RoleTasks_Extended = StrongDataReader.Read<Tables.RoleTasks_Extended>(reader).ToList();

                    // A final advance whose result is not checked. Nothing after it is mapped into
                    // results.
                    reader.Reader.NextResult();

                    // Returning inside the using still disposes the reader before the caller gets
                    // the object. The object holds only lists that were fully read.
                    return results;
                }
            }

            /// <summary>
            /// Awaitable twin of Security_GetRole with the same two-set order. Every await uses
            /// ConfigureAwait(false), so the continuations do not return to the caller's
            /// synchronization context.
            /// </summary>
            public async Task<Outputs.Security_GetRole> Security_GetRoleAsync(Int32? Role_Id)
            {
                var args = ArgFactory.Security_GetRole(Role_Id);
                // The reader is awaited before the using takes ownership of it. It is then
                // disposed after the last await finishes, including when one of the awaits throws.
                using (var reader = await this.ExecuteAsync("Security_GetRole", args).ConfigureAwait(false))
                {
                    // Properties are set one at a time, in the same order in which the sets
                    // arrive.
                    var results = new Outputs.Security_GetRole();
                    // The awaited read finishes with the first set before the next line advances
                    // the reader, which keeps Roles from mixing with the second set.
                    results.Roles = await StrongDataReader.ReadAllAsync<Tables.Roles>(reader).ConfigureAwait(false);

                    // Advances to the second set without checking the returned bool, the same as
                    // the synchronous version.
                    await reader.Reader.NextResultAsync().ConfigureAwait(false);
                    results.RoleTasks_Extended = await StrongDataReader.ReadAllAsync<Tables.RoleTasks_Extended>(reader).ConfigureAwait(false);

                    // A trailing advance that matches the synchronous method. Nothing further is
                    // read.
                    await reader.Reader.NextResultAsync().ConfigureAwait(false);

                    return results;
                }
            }

            /// <summary>
            /// Same two-set shape as Security_GetRole but for all roles. IncludeAnonymous_Indicator
            /// defaults to null and is forwarded as is, so callers who leave it out let the
            /// procedure decide.
            /// </summary>
            public Outputs.Security_GetRoles Security_GetRoles(YNIndicator? IncludeAnonymous_Indicator = null)
            {
                // Forwards the optional indicator unchanged, including null.
                var args = ArgFactory.Security_GetRoles(IncludeAnonymous_Indicator);
                // The reader stays open only inside this block, so both sets must be read here.
                using (var reader = this.Execute("Security_GetRoles", args))
                {
                    // Roles must be read first, because it is the first result set the procedure
                    // returns.
                    var results = new Outputs.Security_GetRoles()
                    {
                        Roles = StrongDataReader.Read<Tables.Roles>(reader).ToList()
                    };

                    // Advances to RoleTasks_Extended. Its bool is ignored, as in Security_GetRole.
                    reader.Reader.NextResult();
                    // ToList materializes the second set before the final advance below.
                    results.RoleTasks_Extended = StrongDataReader.Read<Tables.RoleTasks_Extended>(reader).ToList();

                    // Final advance, left unchecked. No later set is mapped.
                    reader.Reader.NextResult();

                    // The reader is disposed before this return reaches the caller.
                    return results;
                }
            }

            /// <summary>
            /// Async twin of Security_GetRoles. Keep its procedure name, argument call and set
            /// order in step with the synchronous version.
            /// </summary>
            public async Task<Outputs.Security_GetRoles> Security_GetRolesAsync(YNIndicator? IncludeAnonymous_Indicator = null)
            {
                var args = ArgFactory.Security_GetRoles(IncludeAnonymous_Indicator);
                // The awaited reader is disposed at the end of the using, even when a later await
                // throws.
                using (var reader = await this.ExecuteAsync("Security_GetRoles", args).ConfigureAwait(false))
                {
                    // Filled step by step so that each set is read before the reader advances.
                    var results = new Outputs.Security_GetRoles();
                    // The first set is Roles, read in full before the advance.
                    results.Roles = await StrongDataReader.ReadAllAsync<Tables.Roles>(reader).ConfigureAwait(false);

                    // Moves to the second set without checking whether it exists.
                    await reader.Reader.NextResultAsync().ConfigureAwait(false);
                    // The second set is RoleTasks_Extended, in the same order as the synchronous
                    // method.
                    results.RoleTasks_Extended = await StrongDataReader.ReadAllAsync<Tables.RoleTasks_Extended>(reader).ConfigureAwait(false);

                    // Trailing advance that mirrors the synchronous version.
                    await reader.Reader.NextResultAsync().ConfigureAwait(false);

                    // The reader is disposed as the using block exits after this return.
                    return results;
                }
            }

            /// <summary>
            /// Returns the Tasks rows as the IEnumerable that EnumerateTable yields. The async twin
            /// returns an IList, so only that form promises indexing and a Count.
            /// </summary>
            public IEnumerable<Tables.Tasks> Security_GetTasks()
            {
                // Security_GetTasks takes no arguments, but its argument set still comes from
                // ArgFactory, like every call in this class.
                return this.EnumerateTable<Tables.Tasks>("Security_GetTasks", ArgFactory.Security_GetTasks());
            }

            /// <summary>
            /// Returns the helper's Task without awaiting it, so no state machine is built here. An
            /// exception raised while building the arguments is thrown at the call rather than
            /// placed in the Task.
            /// </summary>
            public Task<IList<Tables.Tasks>> Security_GetTasksAsync()
            {
                return this.ExecuteTableAsync<Tables.Tasks>("Security_GetTasks", ArgFactory.Security_GetTasks());
            }

            /// <summary>
            /// GroupNames_Csv is passed through as a single string. Any splitting of it happens
            /// beyond this method.
            /// </summary>
            public IEnumerable<Tables.Privileges_Extended> Security_GetUserPrivileges(Int32? UserDirectory_Id, String User_Name, String GroupNames_Csv)
            {
                return this.EnumerateTable<Tables.Privileges_Extended>("Security_GetUserPrivileges", ArgFactory.Security_GetUserPrivileges(UserDirectory_Id, User_Name, GroupNames_Csv));
            }

            /// <summary>
            /// Async twin returning an IList of Privileges_Extended, with the three arguments in
            /// the same order.
            /// </summary>
            public Task<IList<Tables.Privileges_Extended>> Security_GetUserPrivilegesAsync(Int32? UserDirectory_Id, String User_Name, String GroupNames_Csv)
            {
                return this.ExecuteTableAsync<Tables.Privileges_Extended>("Security_GetUserPrivileges", ArgFactory.Security_GetUserPrivileges(UserDirectory_Id, User_Name, GroupNames_Csv));
            }

            /// <summary>
            /// Nothing is returned to the caller, so this method cannot report whether a privilege
            /// with that Id existed.
            /// </summary>
            public void Security_RemovePrivilege(Int32? Privilege_Id)
            {
                this.ExecuteNonQuery("Security_RemovePrivilege", ArgFactory.Security_RemovePrivilege(Privilege_Id));
            }

            /// <summary>
            /// Returns the helper's Task directly. Awaiting it is what surfaces any failure from
            /// the procedure.
            /// </summary>
            public Task Security_RemovePrivilegeAsync(Int32? Privilege_Id)
            {
                return this.ExecuteNonQueryAsync("Security_RemovePrivilege", ArgFactory.Security_RemovePrivilege(Privilege_Id));
            }

            /// <summary>
            /// ExecuteRow maps one row into ServerConfigurations_Extended. The row is looked up by
            /// the server, the configuration type name and the key name together.
            /// </summary>
            public Tables.ServerConfigurations_Extended ServerConfigurations_GetConfiguration(Int32? Server_Id, String ServerConfigurationType_Name, String ServerConfigurationKey_Name)
            {
                return this.ExecuteRow<Tables.ServerConfigurations_Extended>("ServerConfigurations_GetConfiguration", ArgFactory.ServerConfigurations_GetConfiguration(Server_Id, ServerConfigurationType_Name, ServerConfigurationKey_Name));
            }

            /// <summary>
            /// Async twin. The three lookup values go to ArgFactory in the same order as the
            /// synchronous call.
            /// </summary>
            public Task<Tables.ServerConfigurations_Extended> ServerConfigurations_GetConfigurationAsync(Int32? Server_Id, String ServerConfigurationType_Name, String ServerConfigurationKey_Name)
            {
                return this.ExecuteRowAsync<Tables.ServerConfigurations_Extended>("ServerConfigurations_GetConfiguration", ArgFactory.ServerConfigurations_GetConfiguration(Server_Id, ServerConfigurationType_Name, ServerConfigurationKey_Name));
            }

            /// <summary>
            /// Both filters default to null and are forwarded unchanged, so a call with no
            /// arguments sends two nulls to the procedure.
            /// </summary>
            public IEnumerable<Tables.ServerContainers_Extended> ServerContainers_GetContainers(Int32? Server_Id = null, String Container_Name = null)
            {
                return this.EnumerateTable<Tables.ServerContainers_Extended>("ServerContainers_GetContainers", ArgFactory.ServerContainers_GetContainers(Server_Id, Container_Name));
            }

            /// <summary>
            /// Async twin with the same optional filters and defaults.
            /// </summary>
            public Task<IList<Tables.ServerContainers_Extended>> ServerContainers_GetContainersAsync(Int32? Server_Id = null, String Container_Name = null)
            {
                return this.ExecuteTableAsync<Tables.ServerContainers_Extended>("ServerContainers_GetContainers", ArgFactory.ServerContainers_GetContainers(Server_Id, Container_Name));
            }

            /// <summary>
            /// Sends a whole collection of container configuration entries in one call. The
            /// IEnumerable goes to ArgFactory together with the server Id and the execution Id.
            /// </summary>
            public void ServerContainers_RecordConfiguration(Int32? Server_Id, Int32? Execution_Id, IEnumerable<TableTypes.ServerContainerConfigurationEntry> ServerContainerConfigurationEntry_Table)
            {
                this.ExecuteNonQuery("ServerContainers_RecordConfiguration", ArgFactory.ServerContainers_RecordConfiguration(Server_Id, Execution_Id, ServerContainerConfigurationEntry_Table));
            }

            /// <summary>
            /// Async twin. It takes the same entry collection and returns the helper's Task
            /// unawaited.
            /// </summary>
            public Task ServerContainers_RecordConfigurationAsync(Int32? Server_Id, Int32? Execution_Id, IEnumerable<TableTypes.ServerContainerConfigurationEntry> ServerContainerConfigurationEntry_Table)
            {
                return this.ExecuteNonQueryAsync("ServerContainers_RecordConfiguration", ArgFactory.ServerContainers_RecordConfiguration(Server_Id, Execution_Id, ServerContainerConfigurationEntry_Table));
            }

            /// <summary>
            /// The first seven arguments are required and PackageDetails_Xml is optional. Because
            /// they are passed to ArgFactory by position, any change to the parameter order here
            /// must match ArgFactory.ServerPackages_CreateOrUpdatePackage.
            /// </summary>
            public void ServerPackages_CreateOrUpdatePackage(Int32? Server_Id, String PackageType_Name, String Package_Name, String Package_Version, Int32? CollectedOn_Execution_Id, String Url_Text, Int32? CollectedFor_ServerRole_Id, String PackageDetails_Xml = null)
            {
                this.ExecuteNonQuery("ServerPackages_CreateOrUpdatePackage", ArgFactory.ServerPackages_CreateOrUpdatePackage(Server_Id, PackageType_Name, Package_Name, Package_Version, CollectedOn_Execution_Id, Url_Text, CollectedFor_ServerRole_Id, PackageDetails_Xml));
            }

            /// <summary>
            /// Async twin with the same eight arguments in the same order.
            /// </summary>
            public Task ServerPackages_CreateOrUpdatePackageAsync(Int32? Server_Id, String PackageType_Name, String Package_Name, String Package_Version, Int32? CollectedOn_Execution_Id, String Url_Text, Int32? CollectedFor_ServerRole_Id, String PackageDetails_Xml = null)
            {
                return this.ExecuteNonQueryAsync("ServerPackages_CreateOrUpdatePackage", ArgFactory.ServerPackages_CreateOrUpdatePackage(Server_Id, PackageType_Name, Package_Name, Package_Version, CollectedOn_Execution_Id, Url_Text, CollectedFor_ServerRole_Id, PackageDetails_Xml));
            }

            /// <summary>
            /// All four filters are optional. A call with none sends four nulls, and the procedure
            /// alone decides what that deletes.
            /// </summary>
            public void ServerPackages_DeletePackages(Int32? Server_Id = null, String PackageType_Name = null, String Package_Name = null, String Package_Version = null)
            {
                this.ExecuteNonQuery("ServerPackages_DeletePackages", ArgFactory.ServerPackages_DeletePackages(Server_Id, PackageType_Name, Package_Name, Package_Version));
            }

            /// <summary>
            /// Async twin. Its defaults must stay the same as the synchronous method so that both
            /// overloads behave alike when arguments are left out.
            /// </summary>
            public Task ServerPackages_DeletePackagesAsync(Int32? Server_Id = null, String PackageType_Name = null, String Package_Name = null, String Package_Version = null)
            {
                return this.ExecuteNonQueryAsync("ServerPackages_DeletePackages", ArgFactory.ServerPackages_DeletePackages(Server_Id, PackageType_Name, Package_Name, Package_Version));
            }

            /// <summary>
            /// Uses the same four optional filters as ServerPackages_DeletePackages, but reads
            /// ServerPackages_Extended rows instead of deleting.
            /// </summary>
            public IEnumerable<Tables.ServerPackages_Extended> ServerPackages_GetPackages(Int32? Server_Id = null, String PackageType_Name = null, String Package_Name = null, String Package_Version = null)
            {
                return this.EnumerateTable<Tables.ServerPackages_Extended>("ServerPackages_GetPackages", ArgFactory.ServerPackages_GetPackages(Server_Id, PackageType_Name, Package_Name, Package_Version));
            }

            /// <summary>
            /// Async twin that returns an IList of package rows.
            /// </summary>
            public Task<IList<Tables.ServerPackages_Extended>> ServerPackages_GetPackagesAsync(Int32? Server_Id = null, String PackageType_Name = null, String Package_Name = null, String Package_Version = null)
            {
                return this.ExecuteTableAsync<Tables.ServerPackages_Extended>("ServerPackages_GetPackages", ArgFactory.ServerPackages_GetPackages(Server_Id, PackageType_Name, Package_Name, Package_Version));
            }

            /// <summary>
            /// Returns the procedure's single value typed as Int32?, so the result may be null.
            /// ServerRole_Id comes last with a default of null. The trailing 6 is an argument to
            /// ExecuteScalar whose meaning lies in that helper.
            /// </summary>
            public Int32? ServerRoles_CreateOrUpdateServerRole(String ServerRole_Name, String Description_Text = null, Int32? Raft_Id = null, String ServerIds_Csv = null, String DependsOnServerRoleIds_Csv = null, String CollectOperations_Csv = null, Int32? ServerRole_Id = null)
            {
                // The async twin passes the same 6, and the two must stay equal.
                return this.ExecuteScalar<Int32?>("ServerRoles_CreateOrUpdateServerRole", ArgFactory.ServerRoles_CreateOrUpdateServerRole(ServerRole_Name, Description_Text, Raft_Id, ServerIds_Csv, DependsOnServerRoleIds_Csv, CollectOperations_Csv, ServerRole_Id), 6);
            }

            /// <summary>
            /// Async twin with the same argument order and the same trailing 6 for
            /// ExecuteScalarAsync.
            /// </summary>
            public Task<Int32?> ServerRoles_CreateOrUpdateServerRoleAsync(String ServerRole_Name, String Description_Text = null, Int32? Raft_Id = null, String ServerIds_Csv = null, String DependsOnServerRoleIds_Csv = null, String CollectOperations_Csv = null, Int32? ServerRole_Id = null)
            {
                return this.ExecuteScalarAsync<Int32?>("ServerRoles_CreateOrUpdateServerRole", ArgFactory.ServerRoles_CreateOrUpdateServerRole(ServerRole_Name, Description_Text, Raft_Id, ServerIds_Csv, DependsOnServerRoleIds_Csv, CollectOperations_Csv, ServerRole_Id), 6);
            }

            /// <summary>
            /// Nothing is returned, so the outcome of the delete is not reported here.
            /// </summary>
            public void ServerRoles_DeleteServerRole(Int32? ServerRole_Id)
            {
                this.ExecuteNonQuery("ServerRoles_DeleteServerRole", ArgFactory.ServerRoles_DeleteServerRole(ServerRole_Id));
            }

            /// <summary>
            /// Async twin that returns the helper's Task.
            /// </summary>
            public Task ServerRoles_DeleteServerRoleAsync(Int32? ServerRole_Id)
            {
                return this.ExecuteNonQueryAsync("ServerRoles_DeleteServerRole", ArgFactory.ServerRoles_DeleteServerRole(ServerRole_Id));
            }

            /// <summary>
            /// Takes no arguments and reads every ServerRoleServers_Slim row the procedure returns.
            /// </summary>
            public IEnumerable<Tables.ServerRoleServers_Slim> ServerRoles_GetAllServerRoleServers()
            {
                return this.EnumerateTable<Tables.ServerRoleServers_Slim>("ServerRoles_GetAllServerRoleServers", ArgFactory.ServerRoles_GetAllServerRoleServers());
            }

            /// <summary>
            /// Async twin returning an IList.
            /// </summary>
            public Task<IList<Tables.ServerRoleServers_Slim>> ServerRoles_GetAllServerRoleServersAsync()
            {
                return this.ExecuteTableAsync<Tables.ServerRoleServers_Slim>("ServerRoles_GetAllServerRoleServers", ArgFactory.ServerRoles_GetAllServerRoleServers());
            }

            /// <summary>
            /// Both the Id and the name are optional and are forwarded as given. ExecuteRow maps
            /// one ServerRoles_Extended row.
            /// </summary>
            public Tables.ServerRoles_Extended ServerRoles_GetServerRole(Int32? ServerRole_Id = null, String ServerRole_Name = null)
            {
                return this.ExecuteRow<Tables.ServerRoles_Extended>("ServerRoles_GetServerRole", ArgFactory.ServerRoles_GetServerRole(ServerRole_Id, ServerRole_Name));
            }

            /// <summary>
            /// Async twin with the same two optional identifiers.
            /// </summary>
            public Task<Tables.ServerRoles_Extended> ServerRoles_GetServerRoleAsync(Int32? ServerRole_Id = null, String ServerRole_Name = null)
            {
                return this.ExecuteRowAsync<Tables.ServerRoles_Extended>("ServerRoles_GetServerRole", ArgFactory.ServerRoles_GetServerRole(ServerRole_Id, ServerRole_Name));
            }

            /// <summary>
            /// ServerRole_Id defaults to null and is forwarded unchanged.
            /// </summary>
            public IEnumerable<Tables.ServerRoleDependencies_Extended> ServerRoles_GetServerRoleDependencies(Int32? ServerRole_Id = null)
            {
                return this.EnumerateTable<Tables.ServerRoleDependencies_Extended>("ServerRoles_GetServerRoleDependencies", ArgFactory.ServerRoles_GetServerRoleDependencies(ServerRole_Id));
            }

            /// <summary>
            /// Async twin returning an IList of dependency rows.
            /// </summary>
            public Task<IList<Tables.ServerRoleDependencies_Extended>> ServerRoles_GetServerRoleDependenciesAsync(Int32? ServerRole_Id = null)
            {
                return this.ExecuteTableAsync<Tables.ServerRoleDependencies_Extended>("ServerRoles_GetServerRoleDependencies", ArgFactory.ServerRoles_GetServerRoleDependencies(ServerRole_Id));
            }

            /// <summary>
            /// Takes no arguments. It returns the same row type as ServerRoles_SearchServerRoles
            /// below, but through a different procedure.
            /// </summary>
            public IEnumerable<Tables.ServerRoles_Extended> ServerRoles_GetServerRoles()
            {
                return this.EnumerateTable<Tables.ServerRoles_Extended>("ServerRoles_GetServerRoles", ArgFactory.ServerRoles_GetServerRoles());
            }

            /// <summary>
            /// Async twin returning an IList.
            /// </summary>
            public Task<IList<Tables.ServerRoles_Extended>> ServerRoles_GetServerRolesAsync()
            {
                return this.ExecuteTableAsync<Tables.ServerRoles_Extended>("ServerRoles_GetServerRoles", ArgFactory.ServerRoles_GetServerRoles());
            }

            /// <summary>
            /// Both filters are optional. Rows map to ServerRolesEnvironments_Merged.
            /// </summary>
            public IEnumerable<Tables.ServerRolesEnvironments_Merged> ServerRoles_GetServerRolesEnvironments(Int32? Environment_Id = null, Int32? ServerRole_Id = null)
            {
                return this.EnumerateTable<Tables.ServerRolesEnvironments_Merged>("ServerRoles_GetServerRolesEnvironments", ArgFactory.ServerRoles_GetServerRolesEnvironments(Environment_Id, ServerRole_Id));
            }

            /// <summary>
            /// Async twin with the same two optional filters.
            /// </summary>
            public Task<IList<Tables.ServerRolesEnvironments_Merged>> ServerRoles_GetServerRolesEnvironmentsAsync(Int32? Environment_Id = null, Int32? ServerRole_Id = null)
            {
                return this.ExecuteTableAsync<Tables.ServerRolesEnvironments_Merged>("ServerRoles_GetServerRolesEnvironments", ArgFactory.ServerRoles_GetServerRolesEnvironments(Environment_Id, ServerRole_Id));
            }

            /// <summary>
            /// ServerRoleIds_Csv is passed as a single string, and the rows come back as
            /// Servers_Extended.
            /// </summary>
            public IEnumerable<Tables.Servers_Extended> ServerRoles_GetServerRoleServers(String ServerRoleIds_Csv)
            {
                return this.EnumerateTable<Tables.Servers_Extended>("ServerRoles_GetServerRoleServers", ArgFactory.ServerRoles_GetServerRoleServers(ServerRoleIds_Csv));
            }

            /// <summary>
            /// Async twin returning an IList of Servers_Extended.
            /// </summary>
            public Task<IList<Tables.Servers_Extended>> ServerRoles_GetServerRoleServersAsync(String ServerRoleIds_Csv)
            {
                return this.ExecuteTableAsync<Tables.Servers_Extended>("ServerRoles_GetServerRoleServers", ArgFactory.ServerRoles_GetServerRoleServers(ServerRoleIds_Csv));
            }

            /// <summary>
            /// The slim list of server roles, with no arguments.
            /// </summary>
            public IEnumerable<Tables.ServerRoles_Slim> ServerRoles_GetServerRolesSlim()
            {
                return this.EnumerateTable<Tables.ServerRoles_Slim>("ServerRoles_GetServerRolesSlim", ArgFactory.ServerRoles_GetServerRolesSlim());
            }

            /// <summary>
            /// Async twin returning an IList.
            /// </summary>
            public Task<IList<Tables.ServerRoles_Slim>> ServerRoles_GetServerRolesSlimAsync()
            {
                return this.ExecuteTableAsync<Tables.ServerRoles_Slim>("ServerRoles_GetServerRolesSlim", ArgFactory.ServerRoles_GetServerRolesSlim());
            }

            /// <summary>
            /// Environment_Id is optional. Rows share the ServerRoles_Extended type used by
            /// ServerRoles_GetServerRoles.
            /// </summary>
            public IEnumerable<Tables.ServerRoles_Extended> ServerRoles_SearchServerRoles(Int32? Environment_Id = null)
            {
                return this.EnumerateTable<Tables.ServerRoles_Extended>("ServerRoles_SearchServerRoles", ArgFactory.ServerRoles_SearchServerRoles(Environment_Id));
            }

            /// <summary>
            /// Async twin with the same optional filter.
            /// </summary>
            public Task<IList<Tables.ServerRoles_Extended>> ServerRoles_SearchServerRolesAsync(Int32? Environment_Id = null)
            {
                return this.ExecuteTableAsync<Tables.ServerRoles_Extended>("ServerRoles_SearchServerRoles", ArgFactory.ServerRoles_SearchServerRoles(Environment_Id));
            }

            /// <summary>
            /// Server_Name and RoutineConfigurationUsage_Code are required, and the other six
            /// arguments default to null. The result comes from ExecuteScalar as Int32?. The
            /// trailing 7 is an argument to that helper and is repeated in the async twin.
            /// </summary>
            public Int32? Servers_CreateOrUpdateServer(String Server_Name, String RoutineConfigurationUsage_Code, String ServerRoleIds_Csv = null, String EnvironmentIds_Csv = null, String Agent_Configuration = null, YNIndicator? Active_Indicator = null, String CollectOperations_Csv = null, Int32? Server_Id = null)
            {
                return this.ExecuteScalar<Int32?>("Servers_CreateOrUpdateServer", ArgFactory.Servers_CreateOrUpdateServer(Server_Name, RoutineConfigurationUsage_Code, ServerRoleIds_Csv, EnvironmentIds_Csv, Agent_Configuration, Active_Indicator, CollectOperations_Csv, Server_Id), 7);
            }

            /// <summary>
            /// Async twin. Its argument order and trailing 7 must match the synchronous method.
            /// </summary>
            public Task<Int32?> Servers_CreateOrUpdateServerAsync(String Server_Name, String RoutineConfigurationUsage_Code, String ServerRoleIds_Csv = null, String EnvironmentIds_Csv = null, String Agent_Configuration = null, YNIndicator? Active_Indicator = null, String CollectOperations_Csv = null, Int32? Server_Id = null)
            {
                return this.ExecuteScalarAsync<Int32?>("Servers_CreateOrUpdateServer", ArgFactory.Servers_CreateOrUpdateServer(Server_Name, RoutineConfigurationUsage_Code, ServerRoleIds_Csv, EnvironmentIds_Csv, Agent_Configuration, Active_Indicator, CollectOperations_Csv, Server_Id), 7);
            }

            /// <summary>
            /// Nothing is returned, so the caller gets no report of what was deleted.
            /// </summary>
            public void Servers_DeleteServer(Int32? Server_Id)
            {
                this.ExecuteNonQuery("Servers_DeleteServer", ArgFactory.Servers_DeleteServer(Server_Id));
            }

            /// <summary>
            /// Async twin that returns the helper's Task unawaited.
            /// </summary>
            public Task Servers_DeleteServerAsync(Int32? Server_Id)
            {
                return this.ExecuteNonQueryAsync("Servers_DeleteServer", ArgFactory.Servers_DeleteServer(Server_Id));
            }

            /// <summary>
            /// Reads four result sets into Outputs.Servers_GetServer, in this order:
            /// Servers_Extended, ServerConfigurations_Extended, Environments_Slim and
            /// ServerRoleServers_Extended. Each read must match the procedure's set order, or the
            /// rows are mapped onto the wrong types.
            /// </summary>
            public Outputs.Servers_GetServer Servers_GetServer(Int32? Server_Id = null, String Server_Name = null)
            {
                // The Id and the name are both optional and are forwarded as given.
                var args = ArgFactory.Servers_GetServer(Server_Id, Server_Name);
                // The reader is disposed when the using block exits, after all four sets have been
                // read.
                using (var reader = this.Execute("Servers_GetServer", args))
                {
                    // The first set is materialized by ToList before any advance.
                    var results = new Outputs.Servers_GetServer()
                    {
                        Servers_Extended = StrongDataReader.Read<Tables.Servers_Extended>(reader).ToList()
                    };

                    // Advances to the second set without checking the returned bool.
                    reader.Reader.NextResult();
                    // The second set becomes ServerConfigurations_Extended.
                    results.ServerConfigurations_Extended = StrongDataReader.Read<Tables.ServerConfigurations_Extended>(reader).ToList();

                    // Third advance, also unchecked.
                    reader.Reader.NextResult();
                    // The third set becomes Environments_Slim.
                    results.Environments_Slim = StrongDataReader.Read<Tables.Environments_Slim>(reader).ToList();

                    // Fourth advance.
                    reader.Reader.NextResult();
                    // The fourth set becomes ServerRoleServers_Extended, the last one mapped.
                    results.ServerRoleServers_Extended = StrongDataReader.Read<Tables.ServerRoleServers_Extended>(reader).ToList();

                    // Trailing advance whose result is not used. Nothing after it is read.
                    reader.Reader.NextResult();

                    // Every list is fully read before the reader is disposed.
                    return results;
                }
            }

            /// <summary>
            /// Async twin of Servers_GetServer. It reads the same four sets in the same order and
            /// uses ConfigureAwait(false) on each await.
            /// </summary>
            public async Task<Outputs.Servers_GetServer> Servers_GetServerAsync(Int32? Server_Id = null, String Server_Name = null)
            {
                var args = ArgFactory.Servers_GetServer(Server_Id, Server_Name);
                // The awaited reader stays owned by this using until every set has been read.
                using (var reader = await this.ExecuteAsync("Servers_GetServer", args).ConfigureAwait(false))
                {
                    // Filled in the order the sets arrive.
                    var results = new Outputs.Servers_GetServer();
                    // The first set is read in full before the reader advances.
                    results.Servers_Extended = await StrongDataReader.ReadAllAsync<Tables.Servers_Extended>(reader).ConfigureAwait(false);

                    // Advances to ServerConfigurations_Extended.
                    await reader.Reader.NextResultAsync().ConfigureAwait(false);
                    // The second set is read completely before the next advance.
                    results.ServerConfigurations_Extended = await StrongDataReader.ReadAllAsync<Tables.ServerConfigurations_Extended>(reader).ConfigureAwait(false);

                    // Advances to Environments_Slim.
                    await reader.Reader.NextResultAsync().ConfigureAwait(false);
                    // The third set is read completely.
                    results.Environments_Slim = await StrongDataReader.ReadAllAsync<Tables.Environments_Slim>(reader).ConfigureAwait(false);

                    // Advances to the last mapped set.
                    await reader.Reader.NextResultAsync().ConfigureAwait(false);
                    // The fourth set becomes ServerRoleServers_Extended.
                    results.ServerRoleServers_Extended = await StrongDataReader.ReadAllAsync<Tables.ServerRoleServers_Extended>(reader).ConfigureAwait(false);

                    // Trailing advance that mirrors the synchronous method.
                    await reader.Reader.NextResultAsync().ConfigureAwait(false);

                    // The reader is disposed as this return leaves the using block.
                    return results;
                }
            }

            /// <summary>
            /// Server_Id is required here, with no default, unlike most lookups in this class.
            /// </summary>
            public IEnumerable<Tables.ServerRoles_Slim> Servers_GetServerRoles(Int32? Server_Id)
            {
                return this.EnumerateTable<Tables.ServerRoles_Slim>("Servers_GetServerRoles", ArgFactory.Servers_GetServerRoles(Server_Id));
            }

            /// <summary>
            /// Async twin returning an IList of ServerRoles_Slim.
            /// </summary>
            public Task<IList<Tables.ServerRoles_Slim>> Servers_GetServerRolesAsync(Int32? Server_Id)
            {
                return this.ExecuteTableAsync<Tables.ServerRoles_Slim>("Servers_GetServerRoles", ArgFactory.Servers_GetServerRoles(Server_Id));
            }

            /// <summary>
            /// IncludeInactive_Indicator defaults to null and is forwarded as is.
            /// </summary>
            public IEnumerable<Tables.Servers_Extended> Servers_GetServers(YNIndicator? IncludeInactive_Indicator = null)
            {
                return this.EnumerateTable<Tables.Servers_Extended>("Servers_GetServers", ArgFactory.Servers_GetServers(IncludeInactive_Indicator));
            }

            /// <summary>
            /// Async twin with the same optional indicator.
            /// </summary>
            public Task<IList<Tables.Servers_Extended>> Servers_GetServersAsync(YNIndicator? IncludeInactive_Indicator = null)
            {
                return this.ExecuteTableAsync<Tables.Servers_Extended>("Servers_GetServers", ArgFactory.Servers_GetServers(IncludeInactive_Indicator));
            }

            /// <summary>
            /// Looks servers up by a single role name and returns Servers_Extended rows.
            /// </summary>
            public IEnumerable<Tables.Servers_Extended> Servers_GetServersByRoleName(String ServerRole_Name)
            {
                return this.EnumerateTable<Tables.Servers_Extended>("Servers_GetServersByRoleName", ArgFactory.Servers_GetServersByRoleName(ServerRole_Name));
            }

            /// <summary>
            /// Async twin returning an IList.
            /// </summary>
            public Task<IList<Tables.Servers_Extended>> Servers_GetServersByRoleNameAsync(String ServerRole_Name)
            {
                return this.ExecuteTableAsync<Tables.Servers_Extended>("Servers_GetServersByRoleName", ArgFactory.Servers_GetServersByRoleName(ServerRole_Name));
            }

            /// <summary>
            /// One Servers_Slim row by Id or by name. Both are optional and are forwarded
            /// unchanged.
            /// </summary>
            public Tables.Servers_Slim Servers_GetServerSlim(Int32? Server_Id = null, String Server_Name = null)
            {
                return this.ExecuteRow<Tables.Servers_Slim>("Servers_GetServerSlim", ArgFactory.Servers_GetServerSlim(Server_Id, Server_Name));
            }

            /// <summary>
            /// Async twin with the same two optional identifiers.
            /// </summary>
            public Task<Tables.Servers_Slim> Servers_GetServerSlimAsync(Int32? Server_Id = null, String Server_Name = null)
            {
                return this.ExecuteRowAsync<Tables.Servers_Slim>("Servers_GetServerSlim", ArgFactory.Servers_GetServerSlim(Server_Id, Server_Name));
            }

            /// <summary>
            /// Slim counterpart of Servers_GetServers, with the same optional indicator.
            /// </summary>
            public IEnumerable<Tables.Servers_Slim> Servers_GetServersSlim(YNIndicator? IncludeInactive_Indicator = null)
            {
                return this.EnumerateTable<Tables.Servers_Slim>("Servers_GetServersSlim", ArgFactory.Servers_GetServersSlim(IncludeInactive_Indicator));
            }

            /// <summary>
            /// Async twin returning an IList of Servers_Slim.
            /// </summary>
            public Task<IList<Tables.Servers_Slim>> Servers_GetServersSlimAsync(YNIndicator? IncludeInactive_Indicator = null)
            {
                return this.ExecuteTableAsync<Tables.Servers_Slim>("Servers_GetServersSlim", ArgFactory.Servers_GetServersSlim(IncludeInactive_Indicator));
            }

            /// <summary>
            /// Records a collection of server configuration entries for one server and one
            /// execution. LimitToRoleIds_Csv is passed through as a single string next to the
            /// table-typed entries.
            /// </summary>
            public void Servers_RecordConfiguration(Int32? Server_Id, Int32? Execution_Id, String LimitToRoleIds_Csv, IEnumerable<TableTypes.ServerConfigurationEntry> ServerConfigurationEntry_Table)
            {
                this.ExecuteNonQuery("Servers_RecordConfiguration", ArgFactory.Servers_RecordConfiguration(Server_Id, Execution_Id, LimitToRoleIds_Csv, ServerConfigurationEntry_Table));
            }

            /// <summary>
            /// Async twin. It takes the same four arguments in the same order and returns the
            /// helper's Task unawaited.
            /// </summary>
            public Task Servers_RecordConfigurationAsync(Int32? Server_Id, Int32? Execution_Id, String LimitToRoleIds_Csv, IEnumerable<TableTypes.ServerConfigurationEntry> ServerConfigurationEntry_Table)
            {
                return this.ExecuteNonQueryAsync("Servers_RecordConfiguration", ArgFactory.Servers_RecordConfiguration(Server_Id, Execution_Id, LimitToRoleIds_Csv, ServerConfigurationEntry_Table));
            }
        }
    }
}

/*
 * Builds the parameter arrays for named database routines. Each static method of the private
 * nested ArgFactory takes typed arguments and returns a new GenericDbParameter array. Each entry
 * pairs an "@"-prefixed name with a System.Data.DbType, a direction and the argument value.
 * Because ArgFactory is private to Context, only code in Context or its other partial parts can
 * call these builders. Builders for routines without arguments delegate to PrivobexLib.EmptyArray,
 * and collection arguments use a two-argument constructor with no DbType or direction. No state is
 * kept between calls, and every non-empty result is a newly allocated array of newly constructed
 * entries.
 */
namespace Privobex.Otter.Data
{
    public static partial class DB
    {
        public sealed partial class Context : OtterDatabaseContext
        {
            private static partial class ArgFactory
            {
                /// <summary>
                /// Two inputs: a nullable directory id typed Int32 and a principal type code typed
                /// AnsiStringFixedLength. PrincipalType_Code defaults to null, yet its entry is
                /// still added, so the array always has two elements whether or not the caller
                /// passes a code.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Security_GetPrivileges(int? UserDirectory_Id, string PrincipalType_Code = null)
                {
                    // Entries follow the same order as the method's arguments, and every scalar
                    // entry in this class passes -1 as the third constructor argument.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@UserDirectory_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, UserDirectory_Id),
                        new Privobex.Data.GenericDbParameter("@PrincipalType_Code", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, PrincipalType_Code)
                    };
                }
                /// <summary>
                /// Single Int32 input for the role id; a null Role_Id is placed into the entry
                /// unchanged rather than rejected here.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Security_GetRole(int? Role_Id)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Role_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Role_Id)
                    };
                }
                /// <summary>
                /// The YNIndicator? argument is passed as the entry's value and declared
                /// AnsiStringFixedLength; how the enum turns into text is left to
                /// GenericDbParameter. Omitting the argument still yields one entry whose value is
                /// null.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Security_GetRoles(Privobex.Data.YNIndicator? IncludeAnonymous_Indicator = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@IncludeAnonymous_Indicator", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, IncludeAnonymous_Indicator)
                    };
                }
                /// <summary>
                /// The routine takes no arguments, so no entries are built.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Security_GetTasks()
                {
                    // Delegates to PrivobexLib.EmptyArray instead of allocating an array here,
                    // unlike every builder that takes arguments.
                    return PrivobexLib.EmptyArray<Privobex.Data.GenericDbParameter>();
                }
                /// <summary>
                /// Three inputs with mixed string types: User_Name is Unicode String while
                /// GroupNames_Csv is AnsiString, so the group list must be a single already-joined
                /// string. None of the three has a default, though null is still accepted by each.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Security_GetUserPrivileges(int? UserDirectory_Id, string User_Name, string GroupNames_Csv)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@UserDirectory_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, UserDirectory_Id),
                        new Privobex.Data.GenericDbParameter("@User_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, User_Name),
                        new Privobex.Data.GenericDbParameter("@GroupNames_Csv", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, GroupNames_Csv)
                    };
                }
                /// <summary>
                /// Single Int32 input identifying the privilege entry to remove.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Security_RemovePrivilege(int? Privilege_Id)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Privilege_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Privilege_Id)
                    };
                }
                /// <summary>
                /// Three inputs with no defaults: a nullable server id plus a type name and a key
                /// name, both declared as Unicode String.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ServerConfigurations_GetConfiguration(int? Server_Id, string ServerConfigurationType_Name, string ServerConfigurationKey_Name)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Server_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Server_Id),
                        new Privobex.Data.GenericDbParameter("@ServerConfigurationType_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, ServerConfigurationType_Name),
                        new Privobex.Data.GenericDbParameter("@ServerConfigurationKey_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, ServerConfigurationKey_Name)
                    };
                }
                /// <summary>
                /// Both filters default to null and both entries are always present; Server_Id is
                /// Int32 while Container_Name is AnsiString, not String.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ServerContainers_GetContainers(int? Server_Id = null, string Container_Name = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Server_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Server_Id),
                        new Privobex.Data.GenericDbParameter("@Container_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Container_Name)
                    };
                }
                /// <summary>
                /// Two nullable Int32 inputs followed by a table-valued entry built from a sequence
                /// of TableTypes.ServerContainerConfigurationEntry.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ServerContainers_RecordConfiguration(int? Server_Id, int? Execution_Id, System.Collections.Generic.IEnumerable<TableTypes.ServerContainerConfigurationEntry> ServerContainerConfigurationEntry_Table)
                {
                    // The third entry uses the name-and-value constructor, so no DbType, size or
                    // direction is given here; this method neither enumerates nor copies the
                    // sequence.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Server_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Server_Id),
                        new Privobex.Data.GenericDbParameter("@Execution_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Execution_Id),
                        new Privobex.Data.GenericDbParameter("@ServerContainerConfigurationEntry_Table", ServerContainerConfigurationEntry_Table)
                    };
                }
                /// <summary>
                /// Eight inputs, of which only PackageDetails_Xml has a default. Package_Version is
                /// AnsiString while the type, name and URL are Unicode String. PackageDetails_Xml
                /// is declared DbType.Xml but is passed as a plain string.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ServerPackages_CreateOrUpdatePackage(int? Server_Id, string PackageType_Name, string Package_Name, string Package_Version, int? CollectedOn_Execution_Id, string Url_Text, int? CollectedFor_ServerRole_Id, string PackageDetails_Xml = null)
                {
                    // Entry order runs from Server_Id to PackageDetails_Xml exactly as in the
                    // signature; a new argument has to be added both to the signature and to this
                    // array.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Server_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Server_Id),
                        new Privobex.Data.GenericDbParameter("@PackageType_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, PackageType_Name),
                        new Privobex.Data.GenericDbParameter("@Package_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Package_Name),
                        new Privobex.Data.GenericDbParameter("@Package_Version", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Package_Version),
                        new Privobex.Data.GenericDbParameter("@CollectedOn_Execution_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, CollectedOn_Execution_Id),
                        new Privobex.Data.GenericDbParameter("@Url_Text", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Url_Text),
                        new Privobex.Data.GenericDbParameter("@CollectedFor_ServerRole_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, CollectedFor_ServerRole_Id),
                        new Privobex.Data.GenericDbParameter("@PackageDetails_Xml", System.Data.DbType.Xml, -1, System.Data.ParameterDirection.Input, PackageDetails_Xml)
                    };
                }
                /// <summary>
                /// All four filters are optional and every one still produces an entry, so a call
                /// with no arguments yields four entries holding null.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ServerPackages_DeletePackages(int? Server_Id = null, string PackageType_Name = null, string Package_Name = null, string Package_Version = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Server_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Server_Id),
                        new Privobex.Data.GenericDbParameter("@PackageType_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, PackageType_Name),
                        new Privobex.Data.GenericDbParameter("@Package_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Package_Name),
                        new Privobex.Data.GenericDbParameter("@Package_Version", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Package_Version)
                    };
                }
                /// <summary>
                /// Same four names, types and defaults as ServerPackages_DeletePackages; the two
                /// builders are separate code, so a change to one is not reflected in the other.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ServerPackages_GetPackages(int? Server_Id = null, string PackageType_Name = null, string Package_Name = null, string Package_Version = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Server_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Server_Id),
                        new Privobex.Data.GenericDbParameter("@PackageType_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, PackageType_Name),
                        new Privobex.Data.GenericDbParameter("@Package_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Package_Name),
                        new Privobex.Data.GenericDbParameter("@Package_Version", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Package_Version)
                    };
                }
                /// <summary>
                /// Seven inputs; only ServerRole_Name is required. The three Csv arguments are
                /// single AnsiString values, so any list must already be joined into one string by
                /// the caller.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ServerRoles_CreateOrUpdateServerRole(string ServerRole_Name, string Description_Text = null, int? Raft_Id = null, string ServerIds_Csv = null, string DependsOnServerRoleIds_Csv = null, string CollectOperations_Csv = null, int? ServerRole_Id = null)
                {
                    // ServerRole_Id is the last element (index 6) and the only InputOutput entry,
                    // so a value the routine writes back is found in that element; its starting
                    // value is whatever the caller passed, null by default.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@ServerRole_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, ServerRole_Name),
                        new Privobex.Data.GenericDbParameter("@Description_Text", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Description_Text),
                        new Privobex.Data.GenericDbParameter("@Raft_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Raft_Id),
                        new Privobex.Data.GenericDbParameter("@ServerIds_Csv", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, ServerIds_Csv),
                        new Privobex.Data.GenericDbParameter("@DependsOnServerRoleIds_Csv", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, DependsOnServerRoleIds_Csv),
                        new Privobex.Data.GenericDbParameter("@CollectOperations_Csv", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, CollectOperations_Csv),
                        new Privobex.Data.GenericDbParameter("@ServerRole_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.InputOutput, ServerRole_Id)
                    };
                }
                /// <summary>
                /// Single Int32 input; unlike the create-or-update builder, the id here is plain
                /// Input.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ServerRoles_DeleteServerRole(int? ServerRole_Id)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@ServerRole_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, ServerRole_Id)
                    };
                }
                /// <summary>
                /// No arguments; the result comes from the shared empty-array helper.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ServerRoles_GetAllServerRoleServers()
                {
                    return PrivobexLib.EmptyArray<Privobex.Data.GenericDbParameter>();
                }
                /// <summary>
                /// Id and name are both optional and both always sent; with neither given, the
                /// array holds two entries with null values.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ServerRoles_GetServerRole(int? ServerRole_Id = null, string ServerRole_Name = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@ServerRole_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, ServerRole_Id),
                        new Privobex.Data.GenericDbParameter("@ServerRole_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, ServerRole_Name)
                    };
                }
                /// <summary>
                /// One optional Int32 input; leaving it out still yields a one-element array with a
                /// null value.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ServerRoles_GetServerRoleDependencies(int? ServerRole_Id = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@ServerRole_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, ServerRole_Id)
                    };
                }
                /// <summary>
                /// Routine without arguments, so no entries.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ServerRoles_GetServerRoles()
                {
                    return PrivobexLib.EmptyArray<Privobex.Data.GenericDbParameter>();
                }
                /// <summary>
                /// Two optional Int32 filters, Environment_Id first and ServerRole_Id second,
                /// always both present.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ServerRoles_GetServerRolesEnvironments(int? Environment_Id = null, int? ServerRole_Id = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Environment_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Environment_Id),
                        new Privobex.Data.GenericDbParameter("@ServerRole_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, ServerRole_Id)
                    };
                }
                /// <summary>
                /// The id list is a single Unicode String, unlike the AnsiString Csv entries in
                /// ServerRoles_CreateOrUpdateServerRole.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ServerRoles_GetServerRoleServers(string ServerRoleIds_Csv)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@ServerRoleIds_Csv", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, ServerRoleIds_Csv)
                    };
                }
                /// <summary>
                /// No arguments; delegates to PrivobexLib.EmptyArray.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ServerRoles_GetServerRolesSlim()
                {
                    return PrivobexLib.EmptyArray<Privobex.Data.GenericDbParameter>();
                }
                /// <summary>
                /// One optional Int32 filter, present as a null-valued entry when omitted.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] ServerRoles_SearchServerRoles(int? Environment_Id = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Environment_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Environment_Id)
                    };
                }
                /// <summary>
                /// Eight inputs; Server_Name and RoutineConfigurationUsage_Code are required, and
                /// the rest default to null. RoutineConfigurationUsage_Code and Active_Indicator
                /// are AnsiStringFixedLength, and Agent_Configuration is DbType.Xml given as a
                /// string. The two id lists are Unicode String while CollectOperations_Csv is
                /// AnsiString.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Servers_CreateOrUpdateServer(string Server_Name, string RoutineConfigurationUsage_Code, string ServerRoleIds_Csv = null, string EnvironmentIds_Csv = null, string Agent_Configuration = null, Privobex.Data.YNIndicator? Active_Indicator = null, string CollectOperations_Csv = null, int? Server_Id = null)
                {
                    // Server_Id sits last (index 7) and is InputOutput, matching
                    // ServerRoles_CreateOrUpdateServerRole; a caller that wants a value written
                    // back reads it from that element.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Server_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Server_Name),
                        new Privobex.Data.GenericDbParameter("@RoutineConfigurationUsage_Code", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, RoutineConfigurationUsage_Code),
                        new Privobex.Data.GenericDbParameter("@ServerRoleIds_Csv", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, ServerRoleIds_Csv),
                        new Privobex.Data.GenericDbParameter("@EnvironmentIds_Csv", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, EnvironmentIds_Csv),
                        new Privobex.Data.GenericDbParameter("@Agent_Configuration", System.Data.DbType.Xml, -1, System.Data.ParameterDirection.Input, Agent_Configuration),
                        new Privobex.Data.GenericDbParameter("@Active_Indicator", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, Active_Indicator),
                        new Privobex.Data.GenericDbParameter("@CollectOperations_Csv", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, CollectOperations_Csv),
                        new Privobex.Data.GenericDbParameter("@Server_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.InputOutput, Server_Id)
                    };
                }
                /// <summary>
                /// Single Int32 input for the server to delete.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Servers_DeleteServer(int? Server_Id)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Server_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Server_Id)
                    };
                }
                /// <summary>
                /// Optional id and name, both always included even when null.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Servers_GetServer(int? Server_Id = null, string Server_Name = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Server_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Server_Id),
                        new Privobex.Data.GenericDbParameter("@Server_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Server_Name)
                    };
                }
                /// <summary>
                /// Nullable Int32 input with no default, so the caller passes it explicitly even
                /// when null.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Servers_GetServerRoles(int? Server_Id)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Server_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Server_Id)
                    };
                }
                /// <summary>
                /// The YNIndicator? flag defaults to null and is declared AnsiStringFixedLength.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Servers_GetServers(Privobex.Data.YNIndicator? IncludeInactive_Indicator = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@IncludeInactive_Indicator", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, IncludeInactive_Indicator)
                    };
                }
                /// <summary>
                /// Single required role name, sent as Unicode String.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Servers_GetServersByRoleName(string ServerRole_Name)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@ServerRole_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, ServerRole_Name)
                    };
                }
                /// <summary>
                /// Same two entries, names, types and defaults as Servers_GetServer.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Servers_GetServerSlim(int? Server_Id = null, string Server_Name = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Server_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Server_Id),
                        new Privobex.Data.GenericDbParameter("@Server_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Server_Name)
                    };
                }
                /// <summary>
                /// Same single flag entry and default as Servers_GetServers.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Servers_GetServersSlim(Privobex.Data.YNIndicator? IncludeInactive_Indicator = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@IncludeInactive_Indicator", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, IncludeInactive_Indicator)
                    };
                }
                /// <summary>
                /// Three scalar inputs followed by a table-valued entry of
                /// TableTypes.ServerConfigurationEntry; LimitToRoleIds_Csv is one AnsiString value.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Servers_RecordConfiguration(int? Server_Id, int? Execution_Id, string LimitToRoleIds_Csv, System.Collections.Generic.IEnumerable<TableTypes.ServerConfigurationEntry> ServerConfigurationEntry_Table)
                {
                    // The last entry again uses the two-argument constructor, leaving type and
                    // direction to GenericDbParameter.
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Server_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Server_Id),
                        new Privobex.Data.GenericDbParameter("@Execution_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Execution_Id),
                        new Privobex.Data.GenericDbParameter("@LimitToRoleIds_Csv", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, LimitToRoleIds_Csv),
                        new Privobex.Data.GenericDbParameter("@ServerConfigurationEntry_Table", ServerConfigurationEntry_Table)
                    };
                }
                /// <summary>
                /// Five optional filters: two Int32 ids and three Unicode String name lists.
                /// Calling with no arguments yields five entries, all null.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Servers_SearchServers(int? Has_ServerRole_Id = null, int? In_Environment_Id = null, string Server_NamesCsv = null, string Has_ServerRole_NamesCsv = null, string In_Environment_NamesCsv = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Has_ServerRole_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Has_ServerRole_Id),
                        new Privobex.Data.GenericDbParameter("@In_Environment_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, In_Environment_Id),
                        new Privobex.Data.GenericDbParameter("@Server_NamesCsv", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Server_NamesCsv),
                        new Privobex.Data.GenericDbParameter("@Has_ServerRole_NamesCsv", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, Has_ServerRole_NamesCsv),
                        new Privobex.Data.GenericDbParameter("@In_Environment_NamesCsv", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, In_Environment_NamesCsv)
                    };
                }
                /// <summary>
                /// Server_Id and ServerStatus_Code are required, and the status code is
                /// AnsiStringFixedLength. Agent_Version is AnsiString and
                /// ServerInformation_Configuration is DbType.Xml passed as a string, both
                /// defaulting to null.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Servers_UpdateServerStatus(int? Server_Id, string ServerStatus_Code, string Agent_Version = null, string ServerInformation_Configuration = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Server_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, Server_Id),
                        new Privobex.Data.GenericDbParameter("@ServerStatus_Code", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, ServerStatus_Code),
                        new Privobex.Data.GenericDbParameter("@Agent_Version", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Agent_Version),
                        new Privobex.Data.GenericDbParameter("@ServerInformation_Configuration", System.Data.DbType.Xml, -1, System.Data.ParameterDirection.Input, ServerInformation_Configuration)
                    };
                }
                /// <summary>
                /// No arguments; no entries.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] System_GetIndexStatistics()
                {
                    return PrivobexLib.EmptyArray<Privobex.Data.GenericDbParameter>();
                }
                /// <summary>
                /// File_Name is declared AnsiString here, while TemporaryFiles_WriteFile declares
                /// the same name as Unicode String.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] TemporaryFiles_DeleteFile(string File_Name)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@File_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, File_Name)
                    };
                }
                /// <summary>
                /// No arguments; delegates to the empty-array helper.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] TemporaryFiles_GetFiles()
                {
                    return PrivobexLib.EmptyArray<Privobex.Data.GenericDbParameter>();
                }
                /// <summary>
                /// Content_Bytes is DbType.Binary, and the array reference goes into the entry as
                /// passed; this method does not copy it.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] TemporaryFiles_WriteFile(string File_Name, byte[] Content_Bytes)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@File_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, File_Name),
                        new Privobex.Data.GenericDbParameter("@Content_Bytes", System.Data.DbType.Binary, -1, System.Data.ParameterDirection.Input, Content_Bytes)
                    };
                }
                /// <summary>
                /// One optional Unicode String input; omitting it still yields one null-valued
                /// entry.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] UserConfiguration_GetUserConfiguration(string User_Name = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@User_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, User_Name)
                    };
                }
                /// <summary>
                /// Value_Text is the last element (index 2), typed AnsiString and marked
                /// InputOutput, so a value the routine writes back is read from that element.
                /// User_Name is Unicode String while Key_Name is AnsiString.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] UserConfiguration_GetValue(string User_Name, string Key_Name, string Value_Text = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@User_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, User_Name),
                        new Privobex.Data.GenericDbParameter("@Key_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Key_Name),
                        new Privobex.Data.GenericDbParameter("@Value_Text", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.InputOutput, Value_Text)
                    };
                }
                /// <summary>
                /// Same three entries, types and directions as UserConfiguration_GetValue,
                /// including InputOutput on Value_Text.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] UserConfiguration_SetValue(string User_Name, string Key_Name, string Value_Text = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@User_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, User_Name),
                        new Privobex.Data.GenericDbParameter("@Key_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Key_Name),
                        new Privobex.Data.GenericDbParameter("@Value_Text", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.InputOutput, Value_Text)
                    };
                }
                /// <summary>
                /// UserDirectory_Configuration is DbType.Xml given as a string; UserDirectory_Id is
                /// optional, last (index 2) and InputOutput.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] UserDirectories_CreateOrUpdateDirectory(string UserDirectory_Name, string UserDirectory_Configuration, int? UserDirectory_Id = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@UserDirectory_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, UserDirectory_Name),
                        new Privobex.Data.GenericDbParameter("@UserDirectory_Configuration", System.Data.DbType.Xml, -1, System.Data.ParameterDirection.Input, UserDirectory_Configuration),
                        new Privobex.Data.GenericDbParameter("@UserDirectory_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.InputOutput, UserDirectory_Id)
                    };
                }
                /// <summary>
                /// Single Int32 input for the directory to delete.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] UserDirectories_DeleteDirectory(int? UserDirectory_Id)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@UserDirectory_Id", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Input, UserDirectory_Id)
                    };
                }
                /// <summary>
                /// No arguments; delegates to the empty-array helper.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] UserDirectories_GetDirectories()
                {
                    return PrivobexLib.EmptyArray<Privobex.Data.GenericDbParameter>();
                }
                /// <summary>
                /// Group_Name is AnsiString and Users_Xml is DbType.Xml passed as a string; neither
                /// has a default.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Users_CreateOrUpdateGroup(string Group_Name, string Users_Xml)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Group_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Group_Name),
                        new Privobex.Data.GenericDbParameter("@Users_Xml", System.Data.DbType.Xml, -1, System.Data.ParameterDirection.Input, Users_Xml)
                    };
                }
                /// <summary>
                /// Five inputs with no defaults; ChangePasswordOnLogin_Indicator is sent
                /// AnsiStringFixedLength, unlike the five YNIndicator? arguments in this class that
                /// default to null. Only User_Name is Unicode String; display name and email are
                /// AnsiString.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Users_CreateOrUpdateUser(string User_Name, string Display_Name, string Email_Address, string Groups_Xml, Privobex.Data.YNIndicator? ChangePasswordOnLogin_Indicator)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@User_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, User_Name),
                        new Privobex.Data.GenericDbParameter("@Display_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Display_Name),
                        new Privobex.Data.GenericDbParameter("@Email_Address", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Email_Address),
                        new Privobex.Data.GenericDbParameter("@Groups_Xml", System.Data.DbType.Xml, -1, System.Data.ParameterDirection.Input, Groups_Xml),
                        new Privobex.Data.GenericDbParameter("@ChangePasswordOnLogin_Indicator", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, ChangePasswordOnLogin_Indicator)
                    };
                }
                /// <summary>
                /// Single AnsiString group name.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Users_DeleteGroup(string Group_Name)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Group_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Group_Name)
                    };
                }
                /// <summary>
                /// User_Name is AnsiString here, whereas Users_GetUser and Users_CreateOrUpdateUser
                /// declare it as Unicode String.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Users_DeleteUser(string User_Name)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@User_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, User_Name)
                    };
                }
                /// <summary>
                /// No arguments; delegates to the empty-array helper.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Users_GetGroups()
                {
                    return PrivobexLib.EmptyArray<Privobex.Data.GenericDbParameter>();
                }
                /// <summary>
                /// Single Unicode String user name.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Users_GetUser(string User_Name)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@User_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, User_Name)
                    };
                }
                /// <summary>
                /// No arguments; delegates to the empty-array helper.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Users_GetUsers()
                {
                    return PrivobexLib.EmptyArray<Privobex.Data.GenericDbParameter>();
                }
                /// <summary>
                /// Single AnsiString group name.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Users_GetUsersInGroup(string Group_Name)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Group_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Group_Name)
                    };
                }
                /// <summary>
                /// Two inputs with no defaults: the group name as AnsiString and the wildcard flag
                /// as AnsiStringFixedLength.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Users_SearchGroups(string Group_Name, Privobex.Data.YNIndicator? PerformWildcardSearch_Indicator)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@Group_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Group_Name),
                        new Privobex.Data.GenericDbParameter("@PerformWildcardSearch_Indicator", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, PerformWildcardSearch_Indicator)
                    };
                }
                /// <summary>
                /// Four inputs with no defaults; only User_Name is Unicode String, and the wildcard
                /// flag is AnsiStringFixedLength.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Users_SearchUsers(string User_Name, string Display_Name, string Email_Address, Privobex.Data.YNIndicator? PerformWildcardSearch_Indicator)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@User_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, User_Name),
                        new Privobex.Data.GenericDbParameter("@Display_Name", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Display_Name),
                        new Privobex.Data.GenericDbParameter("@Email_Address", System.Data.DbType.AnsiString, -1, System.Data.ParameterDirection.Input, Email_Address),
                        new Privobex.Data.GenericDbParameter("@PerformWildcardSearch_Indicator", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, PerformWildcardSearch_Indicator)
                    };
                }
                /// <summary>
                /// Password_Bytes and Salt_Bytes are both DbType.Binary and placed into their
                /// entries as given, without copying here. The optional clear flag defaults to null
                /// and still yields a fourth entry.
                /// </summary>
                public static Privobex.Data.GenericDbParameter[] Users_SetPassword(string User_Name, byte[] Password_Bytes, byte[] Salt_Bytes, Privobex.Data.YNIndicator? ClearChangePasswordOnLogin_Indicator = null)
                {
                    return new Privobex.Data.GenericDbParameter[]
                    {
                        new Privobex.Data.GenericDbParameter("@User_Name", System.Data.DbType.String, -1, System.Data.ParameterDirection.Input, User_Name),
                        new Privobex.Data.GenericDbParameter("@Password_Bytes", System.Data.DbType.Binary, -1, System.Data.ParameterDirection.Input, Password_Bytes),
                        new Privobex.Data.GenericDbParameter("@Salt_Bytes", System.Data.DbType.Binary, -1, System.Data.ParameterDirection.Input, Salt_Bytes),
                        new Privobex.Data.GenericDbParameter("@ClearChangePasswordOnLogin_Indicator", System.Data.DbType.AnsiStringFixedLength, -1, System.Data.ParameterDirection.Input, ClearChangePasswordOnLogin_Indicator)
                    };
                }
            }
        }
    }
}

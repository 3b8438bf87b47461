/*
 * Holds typed containers for stored procedure results that span several row types, and the
 * parameter builders for the variable procedures. Each Outputs class keeps one list per row type
 * and a Deconstruct method that returns the lists in declaration order, so callers can write var
 * (a, b) = result. Each ArgFactory method turns its C# arguments into an array of named
 * GenericDbParameter values, each with a database type, a size of -1 and a direction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Privobex.Data;
using Inedo.Diagnostics;
using Privobex.Otter.Data;
using Inedo.Serialization;

namespace Privobex.Otter.Data
{
    public static partial class DB
    {
        /// <summary>
        /// Result holders named after their procedures. Every property has a public setter and no
        /// default value, so a list is null until something assigns it.
        /// </summary>
        public static class Outputs
        {
            /// <summary>
            /// Role rows together with their extended role-task rows; the members are the same as
            /// in Security_GetRole.
            /// </summary>
            public sealed class Security_GetRoles
            {
                public IList<Tables.Roles> Roles { get; set; }
                public IList<Tables.RoleTasks_Extended> RoleTasks_Extended { get; set; }

                /// <summary>
                /// Enables var (roles, tasks) = result. The out order matches the property order,
                /// so reordering either one breaks positional callers.
                /// </summary>
                public void Deconstruct(out IList<Tables.Roles> roles, out IList<Tables.RoleTasks_Extended> roleTasks_Extended)
                {
                    roles = this.Roles;
                    roleTasks_Extended = this.RoleTasks_Extended;
                }
            }
            /// <summary>
            /// A separate type from Security_GetRoles even though the members are identical, so one
            /// cannot be passed where the other is expected.
            /// </summary>
            public sealed class Security_GetRole
            {
                public IList<Tables.Roles> Roles { get; set; }
                public IList<Tables.RoleTasks_Extended> RoleTasks_Extended { get; set; }

                public void Deconstruct(out IList<Tables.Roles> roles, out IList<Tables.RoleTasks_Extended> roleTasks_Extended)
                {
                    roles = this.Roles;
                    roleTasks_Extended = this.RoleTasks_Extended;
                }
            }
            /// <summary>
            /// User rows together with their group rows; Users_GetUsers has the same members.
            /// </summary>
            public sealed class Users_GetUser
            {
                public IList<Tables.Users> Users { get; set; }
                public IList<Tables.UserGroups> UserGroups { get; set; }

                /// <summary>
                /// Deconstruct assigns references only, so the caller gets the same list instances
                /// the object holds.
                /// </summary>
                public void Deconstruct(out IList<Tables.Users> users, out IList<Tables.UserGroups> userGroups)
                {
                    users = this.Users;
                    userGroups = this.UserGroups;
                }
            }
            public sealed class Users_GetUsers
            {
                public IList<Tables.Users> Users { get; set; }
                public IList<Tables.UserGroups> UserGroups { get; set; }

                public void Deconstruct(out IList<Tables.Users> users, out IList<Tables.UserGroups> userGroups)
                {
                    users = this.Users;
                    userGroups = this.UserGroups;
                }
            }
            /// <summary>
            /// Five lists: extended server rows, role-server and environment-server link rows, and
            /// slim role and environment rows.
            /// </summary>
            public sealed class Servers_SearchServers
            {
                public IList<Tables.Servers_Extended> Servers_Extended { get; set; }
                public IList<Tables.ServerRoleServers_Slim> ServerRoleServers_Slim { get; set; }
                public IList<Tables.EnvironmentServers> EnvironmentServers { get; set; }
                public IList<Tables.ServerRoles_Slim> ServerRoles_Slim { get; set; }
                public IList<Tables.Environments_Slim> Environments_Slim { get; set; }

                /// <summary>
                /// The five out parameters follow the property order above, so a positional pattern
                /// must list all five in that order.
                /// </summary>
                public void Deconstruct(out IList<Tables.Servers_Extended> servers_Extended, out IList<Tables.ServerRoleServers_Slim> serverRoleServers_Slim, out IList<Tables.EnvironmentServers> environmentServers, out IList<Tables.ServerRoles_Slim> serverRoles_Slim, out IList<Tables.Environments_Slim> environments_Slim)
                {
                    servers_Extended = this.Servers_Extended;
                    serverRoleServers_Slim = this.ServerRoleServers_Slim;
                    environmentServers = this.EnvironmentServers;
                    serverRoles_Slim = this.ServerRoles_Slim;
                    environments_Slim = this.Environments_Slim;
                }
            }
            /// <summary>
            /// Extended server rows with their extended configuration rows, slim environment rows
            /// and extended role-server rows.
            /// </summary>
            public sealed class Servers_GetServer
            {
                public IList<Tables.Servers_Extended> Servers_Extended { get; set; }
                public IList<Tables.ServerConfigurations_Extended> ServerConfigurations_Extended { get; set; }

                public IList<Tables.Environments_Slim> Environments_Slim { get; set; }

                public IList<Tables.ServerRoleServers_Extended> ServerRoleServers_Extended { get; set; }
                /// <summary>
                /// Deconstructs in property order: servers, configurations, environments, then
                /// role-server rows.
                /// </summary>
                public void Deconstruct(out IList<Tables.Servers_Extended> servers_Extended, out IList<Tables.ServerConfigurations_Extended> serverConfigurations_Extended, out IList<Tables.Environments_Slim> environments_Slim, out IList<Tables.ServerRoleServers_Extended> serverRoleServers_Extended)
                {
                    servers_Extended = this.Servers_Extended;
                    serverConfigurations_Extended = this.ServerConfigurations_Extended;
                    environments_Slim = this.Environments_Slim;
                    serverRoleServers_Extended = this.ServerRoleServers_Extended;
                }
            }
            /// <summary>
            /// The widest shape in this file: seven lists covering servers, environments, roles,
            /// the links between them, role dependencies and variables.
            /// </summary>
            public sealed class Infrastructure_GetInfrastructure
            {
                public IList<Tables.Servers_Slim> Servers_Slim { get; set; }
                public IList<Tables.Environments_Slim> Environments_Slim { get; set; }
                public IList<Tables.ServerRoles_Slim> ServerRoles_Slim { get; set; }
                public IList<Tables.EnvironmentServers> EnvironmentServers { get; set; }
                public IList<Tables.ServerRoleServers_Slim> ServerRoleServers_Slim { get; set; }
                public IList<Tables.ServerRoleDependencies_Extended> ServerRoleDependencies_Extended { get; set; }
                public IList<Tables.Variables> Variables { get; set; }
                /// <summary>
                /// A seven-element positional pattern must follow this exact order, with variables
                /// last.
                /// </summary>
                public void Deconstruct(out IList<Tables.Servers_Slim> servers_Slim, out IList<Tables.Environments_Slim> environments_Slim, out IList<Tables.ServerRoles_Slim> serverRoles_Slim, out IList<Tables.EnvironmentServers> environmentServers, out IList<Tables.ServerRoleServers_Slim> serverRoleServers_Slim, out IList<Tables.ServerRoleDependencies_Extended> serverRoleDependencies_Extended, out IList<Tables.Variables> variables)
                {
                    servers_Slim = this.Servers_Slim;
                    environments_Slim = this.Environments_Slim;
                    serverRoles_Slim = this.ServerRoles_Slim;
                    environmentServers = this.EnvironmentServers;
                    serverRoleServers_Slim = this.ServerRoleServers_Slim;
                    serverRoleDependencies_Extended = this.ServerRoleDependencies_Extended;
                    variables = this.Variables;
                }
            }
        }
        public sealed partial class Context : OtterDatabaseContext
        {
            private static partial class ArgFactory
            {
                /// <summary>
                /// Builds the nine inputs for creating or updating a variable. Only the name, value
                /// type code and value are required; every scope id and indicator defaults to null.
                /// Variable_Id comes last and is the only InputOutput parameter, so the procedure
                /// can write a value back into it; passing null is allowed.
                /// </summary>
                public static GenericDbParameter[] Variables_CreateOrUpdateVariable(string Variable_Name, string ValueType_Code, byte[] Variable_Value, int? Server_Id = null, int? Environment_Id = null, int? ServerRole_Id = null, YNIndicator? Sensitive_Indicator = null, YNIndicator? EvaluateVariables_Indicator = null, int? Variable_Id = null)
                {
                    // Each nullable argument is boxed with (object). A null int? or YNIndicator?
                    // boxes to a null reference, not to zero or a default enum value.
                    return new GenericDbParameter[]
                       {
                            new GenericDbParameter("@Variable_Name", DbType.AnsiString, -1, ParameterDirection.Input, (object)Variable_Name),
                            new GenericDbParameter("@ValueType_Code", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, (object)ValueType_Code),
                            new GenericDbParameter("@Variable_Value", DbType.Binary, -1, ParameterDirection.Input, (object)Variable_Value),
                            new GenericDbParameter("@Server_Id", DbType.Int32, -1, ParameterDirection.Input, (object)Server_Id),
                            new GenericDbParameter("@Environment_Id", DbType.Int32, -1, ParameterDirection.Input, (object)Environment_Id),
                            new GenericDbParameter("@ServerRole_Id", DbType.Int32, -1, ParameterDirection.Input, (object)ServerRole_Id),
                            new GenericDbParameter("@Sensitive_Indicator", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, (object)Sensitive_Indicator),
                            new GenericDbParameter("@EvaluateVariables_Indicator", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, (object)EvaluateVariables_Indicator),
                            new GenericDbParameter("@Variable_Id", DbType.Int32, -1, ParameterDirection.InputOutput, (object)Variable_Id)
                       };
                }
                /// <summary>
                /// Takes one input id. A null id produces a parameter whose value is a null
                /// reference.
                /// </summary>
                public static GenericDbParameter[] Variables_DeleteVariable(int? Variable_Id)
                {
                    return new GenericDbParameter[]
                       {
                            new GenericDbParameter("@Variable_Id", DbType.Int32, -1, ParameterDirection.Input, (object)Variable_Id)
                       };
                }
                /// <summary>
                /// Same single-parameter shape as Variables_DeleteVariable; only the procedure it
                /// serves differs.
                /// </summary>
                public static GenericDbParameter[] Variables_GetVariable(int? Variable_Id)
                {
                    return new GenericDbParameter[]
                       {
                            new GenericDbParameter("@Variable_Id", DbType.Int32, -1, ParameterDirection.Input, (object)Variable_Id)
                       };
                }
                /// <summary>
                /// Takes no arguments, so the builder returns PrivobexLib's empty parameter array.
                /// </summary>
                public static GenericDbParameter[] Variables_GetVariables()
                {
                    return PrivobexLib.EmptyArray<GenericDbParameter>();
                }
                /// <summary>
                /// Six optional inputs, all null by default: the three scope ids, a name filter and
                /// two YNIndicator switches. Compared with Variables_GetVariablesForScope, it adds
                /// the name and both switches, and the switches use AnsiStringFixedLength like the
                /// other indicators here.
                /// </summary>
                public static GenericDbParameter[] Variables_GetVariablesAccessibleFromScope(int? Server_Id = null, int? Environment_Id = null, int? ServerRole_Id = null, string Variable_Name = null, YNIndicator? ExpandRolesAndEnvironments_Indicator = null, YNIndicator? IncludeSystemVariables_Indicator = null)
                {
                    return new GenericDbParameter[]
                       {
                            new GenericDbParameter("@Server_Id", DbType.Int32, -1, ParameterDirection.Input, (object)Server_Id),
                            new GenericDbParameter("@Environment_Id", DbType.Int32, -1, ParameterDirection.Input, (object)Environment_Id),
                            new GenericDbParameter("@ServerRole_Id", DbType.Int32, -1, ParameterDirection.Input, (object)ServerRole_Id),
                            new GenericDbParameter("@Variable_Name", DbType.AnsiString, -1, ParameterDirection.Input, (object)Variable_Name),
                            new GenericDbParameter("@ExpandRolesAndEnvironments_Indicator", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, (object)ExpandRolesAndEnvironments_Indicator),
                            new GenericDbParameter("@IncludeSystemVariables_Indicator", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, (object)IncludeSystemVariables_Indicator)
                       };
                }
                /// <summary>
                /// Takes only the three scope ids, each optional. Called with no arguments, it
                /// builds three parameters whose values are null references.
                /// </summary>
                public static GenericDbParameter[] Variables_GetVariablesForScope(int? Server_Id = null, int? Environment_Id = null, int? ServerRole_Id = null)
                {
                    return new GenericDbParameter[]
                       {
                            new GenericDbParameter("@Server_Id", DbType.Int32, -1, ParameterDirection.Input, (object)Server_Id),
                            new GenericDbParameter("@Environment_Id", DbType.Int32, -1, ParameterDirection.Input, (object)Environment_Id),
                            new GenericDbParameter("@ServerRole_Id", DbType.Int32, -1, ParameterDirection.Input, (object)ServerRole_Id)
                       };
                }
            }
        }
    }
}

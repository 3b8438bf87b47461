/*
 * Maps named stored procedures onto typed methods of DB.Context. Each procedure has a blocking
 * method and a Task-returning twin, and both build their parameters through the same ArgFactory
 * method, so the two forms send the same parameter list under the same procedure name. Results
 * come back in one of five shapes: nothing, one scalar, one row, one table of typed rows, or
 * several result sets read in a fixed order into an Outputs object. The private ArgFactory part
 * turns plain arguments into GenericDbParameter arrays that carry each value's database name,
 * DbType, size and direction. Procedure names are literal strings, and the order of result-set
 * reads must match the order in which the procedure returns them.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Decimal = System.Decimal;
using Privobex.Data;

namespace Privobex.Otter.Data
{
    public static partial class DB
    {
        public sealed partial class Context : OtterDatabaseContext
        {
            /// <summary>
            /// Shared instance, created once when the class is initialized, so callers can use
            /// Context.Default instead of constructing their own. The false passed to the
            /// constructor is fixed for this instance.
            /// </summary>
            public static Context Default { get; } = new Context(false);

            /// <summary>
            /// Runs Servers_SearchServers and gathers its five result sets into one Outputs object.
            /// Every filter is optional, and a null argument goes to ArgFactory unchanged, so the
            /// procedure decides how nulls narrow the search. The Id filters and the Csv name-list
            /// filters are sent side by side, and this method does not check that they agree.
            /// </summary>
            public Outputs.Servers_SearchServers Servers_SearchServers(Int32? Has_ServerRole_Id = null, Int32? In_Environment_Id = null, String Server_NamesCsv = null, String Has_ServerRole_NamesCsv = null, String In_Environment_NamesCsv = null)
            {
                var args = ArgFactory.Servers_SearchServers(Has_ServerRole_Id, In_Environment_Id, Server_NamesCsv, Has_ServerRole_NamesCsv, In_Environment_NamesCsv);
                // The using block disposes result when the block ends, including when a read or a
                // NextResult call throws partway through.
                using (var result = this.Execute("Servers_SearchServers", args))
                {
                    var ret = new Outputs.Servers_SearchServers();
                    // Result sets are read strictly in sequence: servers first, then role links,
                    // environment links, roles and environments. ToList gathers every row of the
                    // current set into a list before NextResult moves the reader on. Swapping two
                    // reads or dropping a NextResult would map one set's rows onto another set's
                    // table type.
                    ret.Servers_Extended = Privobex.Data.StrongDataReader.Read<Tables.Servers_Extended>(result).ToList();
                    result.Reader.NextResult();
                    ret.ServerRoleServers_Slim = Privobex.Data.StrongDataReader.Read<Tables.ServerRoleServers_Slim>(result).ToList();
                    result.Reader.NextResult();
                    ret.EnvironmentServers = Privobex.Data.StrongDataReader.Read<Tables.EnvironmentServers>(result).ToList();
                    result.Reader.NextResult();
                    ret.ServerRoles_Slim = Privobex.Data.StrongDataReader.Read<Tables.ServerRoles_Slim>(result).ToList();
                    result.Reader.NextResult();
                    ret.Environments_Slim = Privobex.Data.StrongDataReader.Read<Tables.Environments_Slim>(result).ToList();
                    // This NextResult moves past the fifth and last set. All five lists are
                    // already filled, so nothing is lost when result is then disposed.
                    result.Reader.NextResult();
                    return ret;
                }
            }

            /// <summary>
            /// Async twin of Servers_SearchServers, with the same filters, the same five result
            /// sets and the same read order. ConfigureAwait(false) on each await lets the
            /// continuation run without returning to the caller's synchronization context.
            /// </summary>
            public async Task<Outputs.Servers_SearchServers> Servers_SearchServersAsync(Int32? Has_ServerRole_Id = null, Int32? In_Environment_Id = null, String Server_NamesCsv = null, String Has_ServerRole_NamesCsv = null, String In_Environment_NamesCsv = null)
            {
                var args = ArgFactory.Servers_SearchServers(Has_ServerRole_Id, In_Environment_Id, Server_NamesCsv, Has_ServerRole_NamesCsv, In_Environment_NamesCsv);
                using (var result = await this.ExecuteAsync("Servers_SearchServers", args).ConfigureAwait(false))
                {
                    var ret = new Outputs.Servers_SearchServers();
                    // ReadAllAsync yields a finished list, so no ToList is needed here, unlike the
                    // blocking version. Each read is awaited before NextResultAsync, so the reader
                    // does not advance while rows of the current set are still being read.
                    ret.Servers_Extended = await Privobex.Data.StrongDataReader.ReadAllAsync<Tables.Servers_Extended>(result).ConfigureAwait(false);
                    await result.Reader.NextResultAsync().ConfigureAwait(false);
                    ret.ServerRoleServers_Slim = await Privobex.Data.StrongDataReader.ReadAllAsync<Tables.ServerRoleServers_Slim>(result).ConfigureAwait(false);
                    await result.Reader.NextResultAsync().ConfigureAwait(false);
                    ret.EnvironmentServers = await Privobex.Data.StrongDataReader.ReadAllAsync<Tables.EnvironmentServers>(result).ConfigureAwait(false);
                    await result.Reader.NextResultAsync().ConfigureAwait(false);
                    ret.ServerRoles_Slim = await Privobex.Data.StrongDataReader.ReadAllAsync<Tables.ServerRoles_Slim>(result).ConfigureAwait(false);
                    await result.Reader.NextResultAsync().ConfigureAwait(false);
                    ret.Environments_Slim = await Privobex.Data.StrongDataReader.ReadAllAsync<Tables.Environments_Slim>(result).ConfigureAwait(false);
                    await result.Reader.NextResultAsync().ConfigureAwait(false);
                    return ret;
                }
            }

            /// <summary>
            /// Sends a status code for one server, along with optional agent version and
            /// configuration text. It returns nothing, so the caller learns of failure only through
            /// an exception.
            /// </summary>
            public void Servers_UpdateServerStatus(Int32? Server_Id, String ServerStatus_Code, String Agent_Version = null, String ServerInformation_Configuration = null)
            {
                this.ExecuteNonQuery("Servers_UpdateServerStatus", ArgFactory.Servers_UpdateServerStatus(Server_Id, ServerStatus_Code, Agent_Version, ServerInformation_Configuration));
            }

            /// <summary>
            /// Returns ExecuteNonQueryAsync's task directly instead of awaiting it. Because this
            /// method is not async, an exception thrown while ArgFactory builds the parameters
            /// escapes from the call itself rather than from the returned Task.
            /// </summary>
            public Task Servers_UpdateServerStatusAsync(Int32? Server_Id, String ServerStatus_Code, String Agent_Version = null, String ServerInformation_Configuration = null)
            {
                return this.ExecuteNonQueryAsync("Servers_UpdateServerStatus", ArgFactory.Servers_UpdateServerStatus(Server_Id, ServerStatus_Code, Agent_Version, ServerInformation_Configuration));
            }

            /// <summary>
            /// The procedure takes no arguments, but ArgFactory still supplies its parameter array
            /// so the call has the same shape as the others. The blocking form returns an
            /// IEnumerable through EnumerateTable, while the async form returns an IList.
            /// </summary>
            public IEnumerable<Tables.IndexStatistics> System_GetIndexStatistics()
            {
                return this.EnumerateTable<Tables.IndexStatistics>("System_GetIndexStatistics", ArgFactory.System_GetIndexStatistics());
            }

            public Task<IList<Tables.IndexStatistics>> System_GetIndexStatisticsAsync()
            {
                return this.ExecuteTableAsync<Tables.IndexStatistics>("System_GetIndexStatistics", ArgFactory.System_GetIndexStatistics());
            }

            /// <summary>
            /// Deletes the temporary file stored under File_Name. Only the name is sent, so the
            /// name is the key that selects the file.
            /// </summary>
            public void TemporaryFiles_DeleteFile(String File_Name)
            {
                this.ExecuteNonQuery("TemporaryFiles_DeleteFile", ArgFactory.TemporaryFiles_DeleteFile(File_Name));
            }

            public Task TemporaryFiles_DeleteFileAsync(String File_Name)
            {
                return this.ExecuteNonQueryAsync("TemporaryFiles_DeleteFile", ArgFactory.TemporaryFiles_DeleteFile(File_Name));
            }

            /// <summary>
            /// Lists the stored temporary files as Tables.TemporaryFiles rows. No filter is sent.
            /// </summary>
            public IEnumerable<Tables.TemporaryFiles> TemporaryFiles_GetFiles()
            {
                return this.EnumerateTable<Tables.TemporaryFiles>("TemporaryFiles_GetFiles", ArgFactory.TemporaryFiles_GetFiles());
            }

            public Task<IList<Tables.TemporaryFiles>> TemporaryFiles_GetFilesAsync()
            {
                return this.ExecuteTableAsync<Tables.TemporaryFiles>("TemporaryFiles_GetFiles", ArgFactory.TemporaryFiles_GetFiles());
            }

            /// <summary>
            /// Stores Content_Bytes under File_Name. The whole byte array goes to the database as a
            /// single parameter value.
            /// </summary>
            public void TemporaryFiles_WriteFile(String File_Name, Byte[] Content_Bytes)
            {
                this.ExecuteNonQuery("TemporaryFiles_WriteFile", ArgFactory.TemporaryFiles_WriteFile(File_Name, Content_Bytes));
            }

            public Task TemporaryFiles_WriteFileAsync(String File_Name, Byte[] Content_Bytes)
            {
                return this.ExecuteNonQueryAsync("TemporaryFiles_WriteFile", ArgFactory.TemporaryFiles_WriteFile(File_Name, Content_Bytes));
            }

            /// <summary>
            /// User_Name defaults to null, and a null name is passed through as is; which rows that
            /// selects is decided by the procedure.
            /// </summary>
            public IEnumerable<Tables.UserConfiguration> UserConfiguration_GetUserConfiguration(String User_Name = null)
            {
                return this.EnumerateTable<Tables.UserConfiguration>("UserConfiguration_GetUserConfiguration", ArgFactory.UserConfiguration_GetUserConfiguration(User_Name));
            }

            public Task<IList<Tables.UserConfiguration>> UserConfiguration_GetUserConfigurationAsync(String User_Name = null)
            {
                return this.ExecuteTableAsync<Tables.UserConfiguration>("UserConfiguration_GetUserConfiguration", ArgFactory.UserConfiguration_GetUserConfiguration(User_Name));
            }

            /// <summary>
            /// Returns one configuration value for a user and key as a string. The 2 passed to
            /// ExecuteScalar is the zero-based position of Value_Text among the three arguments
            /// handed to ArgFactory: User_Name is 0, Key_Name 1, Value_Text 2. If that argument
            /// list is reordered or extended, this number has to follow it.
            /// </summary>
            public String UserConfiguration_GetValue(String User_Name, String Key_Name, String Value_Text = null)
            {
                return this.ExecuteScalar<String>("UserConfiguration_GetValue", ArgFactory.UserConfiguration_GetValue(User_Name, Key_Name, Value_Text), 2);
            }

            public Task<String> UserConfiguration_GetValueAsync(String User_Name, String Key_Name, String Value_Text = null)
            {
                return this.ExecuteScalarAsync<String>("UserConfiguration_GetValue", ArgFactory.UserConfiguration_GetValue(User_Name, Key_Name, Value_Text), 2);
            }

            /// <summary>
            /// Takes the same arguments as GetValue and passes the same position 2, but runs
            /// UserConfiguration_SetValue and still returns a string rather than void.
            /// </summary>
            public String UserConfiguration_SetValue(String User_Name, String Key_Name, String Value_Text = null)
            {
                return this.ExecuteScalar<String>("UserConfiguration_SetValue", ArgFactory.UserConfiguration_SetValue(User_Name, Key_Name, Value_Text), 2);
            }

            public Task<String> UserConfiguration_SetValueAsync(String User_Name, String Key_Name, String Value_Text = null)
            {
                return this.ExecuteScalarAsync<String>("UserConfiguration_SetValue", ArgFactory.UserConfiguration_SetValue(User_Name, Key_Name, Value_Text), 2);
            }

            /// <summary>
            /// Creates or updates a directory entry and reads the scalar as a nullable Int32.
            /// UserDirectory_Id is optional and is the third argument to ArgFactory, position 2,
            /// matching the number given to ExecuteScalar. This is the same trailing-id layout as
            /// ApiKeys_CreateOrUpdateApiKey below, where that id is declared InputOutput.
            /// </summary>
            public Int32? UserDirectories_CreateOrUpdateDirectory(String UserDirectory_Name, String UserDirectory_Configuration, Int32? UserDirectory_Id = null)
            {
                return this.ExecuteScalar<Int32?>("UserDirectories_CreateOrUpdateDirectory", ArgFactory.UserDirectories_CreateOrUpdateDirectory(UserDirectory_Name, UserDirectory_Configuration, UserDirectory_Id), 2);
            }

            public Task<Int32?> UserDirectories_CreateOrUpdateDirectoryAsync(String UserDirectory_Name, String UserDirectory_Configuration, Int32? UserDirectory_Id = null)
            {
                return this.ExecuteScalarAsync<Int32?>("UserDirectories_CreateOrUpdateDirectory", ArgFactory.UserDirectories_CreateOrUpdateDirectory(UserDirectory_Name, UserDirectory_Configuration, UserDirectory_Id), 2);
            }

            /// <summary>
            /// Deletes a directory by id. The id is an Int32?, so a null id is accepted by the
            /// signature and sent on as null.
            /// </summary>
            public void UserDirectories_DeleteDirectory(Int32? UserDirectory_Id)
            {
                this.ExecuteNonQuery("UserDirectories_DeleteDirectory", ArgFactory.UserDirectories_DeleteDirectory(UserDirectory_Id));
            }

            public Task UserDirectories_DeleteDirectoryAsync(Int32? UserDirectory_Id)
            {
                return this.ExecuteNonQueryAsync("UserDirectories_DeleteDirectory", ArgFactory.UserDirectories_DeleteDirectory(UserDirectory_Id));
            }

            /// <summary>
            /// Returns every directory row. No filter is sent.
            /// </summary>
            public IEnumerable<Tables.UserDirectories> UserDirectories_GetDirectories()
            {
                return this.EnumerateTable<Tables.UserDirectories>("UserDirectories_GetDirectories", ArgFactory.UserDirectories_GetDirectories());
            }

            public Task<IList<Tables.UserDirectories>> UserDirectories_GetDirectoriesAsync()
            {
                return this.ExecuteTableAsync<Tables.UserDirectories>("UserDirectories_GetDirectories", ArgFactory.UserDirectories_GetDirectories());
            }

            /// <summary>
            /// Group data other than the name travels as one XML string in Users_Xml, which the
            /// caller must build before calling.
            /// </summary>
            public void Users_CreateOrUpdateGroup(String Group_Name, String Users_Xml)
            {
                this.ExecuteNonQuery("Users_CreateOrUpdateGroup", ArgFactory.Users_CreateOrUpdateGroup(Group_Name, Users_Xml));
            }

            public Task Users_CreateOrUpdateGroupAsync(String Group_Name, String Users_Xml)
            {
                return this.ExecuteNonQueryAsync("Users_CreateOrUpdateGroup", ArgFactory.Users_CreateOrUpdateGroup(Group_Name, Users_Xml));
            }

            /// <summary>
            /// Writes a user's name, display name, email and group data (as XML) in one call.
            /// ChangePasswordOnLogin_Indicator is a nullable YNIndicator, so null can be sent as
            /// well as any member of the enum.
            /// </summary>
            public void Users_CreateOrUpdateUser(String User_Name, String Display_Name, String Email_Address, String Groups_Xml, YNIndicator? ChangePasswordOnLogin_Indicator)
            {
                this.ExecuteNonQuery("Users_CreateOrUpdateUser", ArgFactory.Users_CreateOrUpdateUser(User_Name, Display_Name, Email_Address, Groups_Xml, ChangePasswordOnLogin_Indicator));
            }

            public Task Users_CreateOrUpdateUserAsync(String User_Name, String Display_Name, String Email_Address, String Groups_Xml, YNIndicator? ChangePasswordOnLogin_Indicator)
            {
                return this.ExecuteNonQueryAsync("Users_CreateOrUpdateUser", ArgFactory.Users_CreateOrUpdateUser(User_Name, Display_Name, Email_Address, Groups_Xml, ChangePasswordOnLogin_Indicator));
            }

            /// <summary>
            /// Deletes the group named by Group_Name. The name is the only key sent.
            /// </summary>
            public void Users_DeleteGroup(String Group_Name)
            {
                this.ExecuteNonQuery("Users_DeleteGroup", ArgFactory.Users_DeleteGroup(Group_Name));
            }

            public Task Users_DeleteGroupAsync(String Group_Name)
            {
                return this.ExecuteNonQueryAsync("Users_DeleteGroup", ArgFactory.Users_DeleteGroup(Group_Name));
            }

            /// <summary>
            /// Deletes the user named by User_Name. The name is the only key sent.
            /// </summary>
            public void Users_DeleteUser(String User_Name)
            {
                this.ExecuteNonQuery("Users_DeleteUser", ArgFactory.Users_DeleteUser(User_Name));
            }

            public Task Users_DeleteUserAsync(String User_Name)
            {
                return this.ExecuteNonQueryAsync("Users_DeleteUser", ArgFactory.Users_DeleteUser(User_Name));
            }

            /// <summary>
            /// Returns all groups as Tables.Groups rows. No arguments are sent.
            /// </summary>
            public IEnumerable<Tables.Groups> Users_GetGroups()
            {
                return this.EnumerateTable<Tables.Groups>("Users_GetGroups", ArgFactory.Users_GetGroups());
            }

            public Task<IList<Tables.Groups>> Users_GetGroupsAsync()
            {
                return this.ExecuteTableAsync<Tables.Groups>("Users_GetGroups", ArgFactory.Users_GetGroups());
            }

            /// <summary>
            /// Runs Users_GetUser and reads two result sets, users first and then user-group rows,
            /// into Outputs.Users_GetUser. The read order must match the order in which the
            /// procedure returns the sets.
            /// </summary>
            public Outputs.Users_GetUser Users_GetUser(String User_Name)
            {
                var args = ArgFactory.Users_GetUser(User_Name);
                using (var result = this.Execute("Users_GetUser", args))
                {
                    var ret = new Outputs.Users_GetUser();
                    ret.Users = Privobex.Data.StrongDataReader.Read<Tables.Users>(result).ToList();
                    result.Reader.NextResult();
                    ret.UserGroups = Privobex.Data.StrongDataReader.Read<Tables.UserGroups>(result).ToList();
                    result.Reader.NextResult();
                    return ret;
                }
            }

            /// <summary>
            /// Async twin of Users_GetUser. It reads the same two sets in the same order, awaiting
            /// each read before it advances the reader.
            /// </summary>
            public async Task<Outputs.Users_GetUser> Users_GetUserAsync(String User_Name)
            {
                var args = ArgFactory.Users_GetUser(User_Name);
                using (var result = await this.ExecuteAsync("Users_GetUser", args).ConfigureAwait(false))
                {
                    var ret = new Outputs.Users_GetUser();
                    ret.Users = await Privobex.Data.StrongDataReader.ReadAllAsync<Tables.Users>(result).ConfigureAwait(false);
                    await result.Reader.NextResultAsync().ConfigureAwait(false);
                    ret.UserGroups = await Privobex.Data.StrongDataReader.ReadAllAsync<Tables.UserGroups>(result).ConfigureAwait(false);
                    await result.Reader.NextResultAsync().ConfigureAwait(false);
                    return ret;
                }
            }

            /// <summary>
            /// Has the same two-set shape as Users_GetUser but takes no name filter and fills its
            /// own Outputs.Users_GetUsers type.
            /// </summary>
            public Outputs.Users_GetUsers Users_GetUsers()
            {
                var args = ArgFactory.Users_GetUsers();
                using (var result = this.Execute("Users_GetUsers", args))
                {
                    var ret = new Outputs.Users_GetUsers();
                    ret.Users = Privobex.Data.StrongDataReader.Read<Tables.Users>(result).ToList();
                    result.Reader.NextResult();
                    ret.UserGroups = Privobex.Data.StrongDataReader.Read<Tables.UserGroups>(result).ToList();
                    result.Reader.NextResult();
                    return ret;
                }
            }

            /// <summary>
            /// Async twin of Users_GetUsers. Each ReadAllAsync finishes before NextResultAsync
            /// moves to the next set.
            /// </summary>
            public async Task<Outputs.Users_GetUsers> Users_GetUsersAsync()
            {
                var args = ArgFactory.Users_GetUsers();
                using (var result = await this.ExecuteAsync("Users_GetUsers", args).ConfigureAwait(false))
                {
                    var ret = new Outputs.Users_GetUsers();
                    ret.Users = await Privobex.Data.StrongDataReader.ReadAllAsync<Tables.Users>(result).ConfigureAwait(false);
                    await result.Reader.NextResultAsync().ConfigureAwait(false);
                    ret.UserGroups = await Privobex.Data.StrongDataReader.ReadAllAsync<Tables.UserGroups>(result).ConfigureAwait(false);
                    await result.Reader.NextResultAsync().ConfigureAwait(false);
                    return ret;
                }
            }

            /// <summary>
            /// Returns the users of one group, mapped to the same Tables.Users type that the user
            /// queries use.
            /// </summary>
            public IEnumerable<Tables.Users> Users_GetUsersInGroup(String Group_Name)
            {
                return this.EnumerateTable<Tables.Users>("Users_GetUsersInGroup", ArgFactory.Users_GetUsersInGroup(Group_Name));
            }

            public Task<IList<Tables.Users>> Users_GetUsersInGroupAsync(String Group_Name)
            {
                return this.ExecuteTableAsync<Tables.Users>("Users_GetUsersInGroup", ArgFactory.Users_GetUsersInGroup(Group_Name));
            }

            /// <summary>
            /// The group name and the wildcard indicator are sent unchanged, so the procedure alone
            /// decides the matching rules.
            /// </summary>
            public IEnumerable<Tables.Groups> Users_SearchGroups(String Group_Name, YNIndicator? PerformWildcardSearch_Indicator)
            {
                return this.EnumerateTable<Tables.Groups>("Users_SearchGroups", ArgFactory.Users_SearchGroups(Group_Name, PerformWildcardSearch_Indicator));
            }

            public Task<IList<Tables.Groups>> Users_SearchGroupsAsync(String Group_Name, YNIndicator? PerformWildcardSearch_Indicator)
            {
                return this.ExecuteTableAsync<Tables.Groups>("Users_SearchGroups", ArgFactory.Users_SearchGroups(Group_Name, PerformWildcardSearch_Indicator));
            }

            /// <summary>
            /// Sends three text filters and the wildcard indicator to the procedure without
            /// checking them first. Results map to Tables.Users.
            /// </summary>
            public IEnumerable<Tables.Users> Users_SearchUsers(String User_Name, String Display_Name, String Email_Address, YNIndicator? PerformWildcardSearch_Indicator)
            {
                return this.EnumerateTable<Tables.Users>("Users_SearchUsers", ArgFactory.Users_SearchUsers(User_Name, Display_Name, Email_Address, PerformWildcardSearch_Indicator));
            }

            public Task<IList<Tables.Users>> Users_SearchUsersAsync(String User_Name, String Display_Name, String Email_Address, YNIndicator? PerformWildcardSearch_Indicator)
            {
                return this.ExecuteTableAsync<Tables.Users>("Users_SearchUsers", ArgFactory.Users_SearchUsers(User_Name, Display_Name, Email_Address, PerformWildcardSearch_Indicator));
            }

            /// <summary>
            /// Password_Bytes and Salt_Bytes are sent exactly as given; this method does no hashing
            /// or salting of its own. ClearChangePasswordOnLogin_Indicator defaults to null and is
            /// sent as null when omitted.
            /// </summary>
            public void Users_SetPassword(String User_Name, Byte[] Password_Bytes, Byte[] Salt_Bytes, YNIndicator? ClearChangePasswordOnLogin_Indicator = null)
            {
                this.ExecuteNonQuery("Users_SetPassword", ArgFactory.Users_SetPassword(User_Name, Password_Bytes, Salt_Bytes, ClearChangePasswordOnLogin_Indicator));
            }

            public Task Users_SetPasswordAsync(String User_Name, Byte[] Password_Bytes, Byte[] Salt_Bytes, YNIndicator? ClearChangePasswordOnLogin_Indicator = null)
            {
                return this.ExecuteNonQueryAsync("Users_SetPassword", ArgFactory.Users_SetPassword(User_Name, Password_Bytes, Salt_Bytes, ClearChangePasswordOnLogin_Indicator));
            }

            /// <summary>
            /// Creates or updates a variable whose value is raw bytes tagged with ValueType_Code,
            /// scoped by the optional Server_Id, Environment_Id and ServerRole_Id. The 8 is the
            /// zero-based position of Variable_Id among the nine ArgFactory arguments:
            /// Variable_Name 0, ValueType_Code 1, Variable_Value 2, Server_Id 3, Environment_Id 4,
            /// ServerRole_Id 5, Sensitive_Indicator 6, EvaluateVariables_Indicator 7, Variable_Id
            /// 8.
            /// </summary>
            public Int32? Variables_CreateOrUpdateVariable(String Variable_Name, String ValueType_Code, Byte[] Variable_Value, Int32? Server_Id = null, Int32? Environment_Id = null, Int32? ServerRole_Id = null, YNIndicator? Sensitive_Indicator = null, YNIndicator? EvaluateVariables_Indicator = null, Int32? Variable_Id = null)
            {
                return this.ExecuteScalar<Int32?>("Variables_CreateOrUpdateVariable", ArgFactory.Variables_CreateOrUpdateVariable(Variable_Name, ValueType_Code, Variable_Value, Server_Id, Environment_Id, ServerRole_Id, Sensitive_Indicator, EvaluateVariables_Indicator, Variable_Id), 8);
            }

            /// <summary>
            /// Async twin with the same nine arguments in the same order and the same position 8.
            /// Both numbers must change together if the argument list changes.
            /// </summary>
            public Task<Int32?> Variables_CreateOrUpdateVariableAsync(String Variable_Name, String ValueType_Code, Byte[] Variable_Value, Int32? Server_Id = null, Int32? Environment_Id = null, Int32? ServerRole_Id = null, YNIndicator? Sensitive_Indicator = null, YNIndicator? EvaluateVariables_Indicator = null, Int32? Variable_Id = null)
            {
                return this.ExecuteScalarAsync<Int32?>("Variables_CreateOrUpdateVariable", ArgFactory.Variables_CreateOrUpdateVariable(Variable_Name, ValueType_Code, Variable_Value, Server_Id, Environment_Id, ServerRole_Id, Sensitive_Indicator, EvaluateVariables_Indicator, Variable_Id), 8);
            }

            /// <summary>
            /// Deletes one variable by id. A null id passes the signature and is sent on as null.
            /// </summary>
            public void Variables_DeleteVariable(Int32? Variable_Id)
            {
                this.ExecuteNonQuery("Variables_DeleteVariable", ArgFactory.Variables_DeleteVariable(Variable_Id));
            }

            public Task Variables_DeleteVariableAsync(Int32? Variable_Id)
            {
                return this.ExecuteNonQueryAsync("Variables_DeleteVariable", ArgFactory.Variables_DeleteVariable(Variable_Id));
            }

            /// <summary>
            /// ExecuteRow maps a single Tables.Variables object rather than a sequence, unlike the
            /// other variable queries here.
            /// </summary>
            public Tables.Variables Variables_GetVariable(Int32? Variable_Id)
            {
                return this.ExecuteRow<Tables.Variables>("Variables_GetVariable", ArgFactory.Variables_GetVariable(Variable_Id));
            }

            public Task<Tables.Variables> Variables_GetVariableAsync(Int32? Variable_Id)
            {
                return this.ExecuteRowAsync<Tables.Variables>("Variables_GetVariable", ArgFactory.Variables_GetVariable(Variable_Id));
            }

            /// <summary>
            /// Returns every variable row. No scope or name filter is sent.
            /// </summary>
            public IEnumerable<Tables.Variables> Variables_GetVariables()
            {
                return this.EnumerateTable<Tables.Variables>("Variables_GetVariables", ArgFactory.Variables_GetVariables());
            }

            public Task<IList<Tables.Variables>> Variables_GetVariablesAsync()
            {
                return this.ExecuteTableAsync<Tables.Variables>("Variables_GetVariables", ArgFactory.Variables_GetVariables());
            }

            /// <summary>
            /// All six arguments default to null. The scope ids, the name filter and the two
            /// indicators are sent as given, and the procedure decides how they combine.
            /// </summary>
            public IEnumerable<Tables.Variables> Variables_GetVariablesAccessibleFromScope(Int32? Server_Id = null, Int32? Environment_Id = null, Int32? ServerRole_Id = null, String Variable_Name = null, YNIndicator? ExpandRolesAndEnvironments_Indicator = null, YNIndicator? IncludeSystemVariables_Indicator = null)
            {
                return this.EnumerateTable<Tables.Variables>("Variables_GetVariablesAccessibleFromScope", ArgFactory.Variables_GetVariablesAccessibleFromScope(Server_Id, Environment_Id, ServerRole_Id, Variable_Name, ExpandRolesAndEnvironments_Indicator, IncludeSystemVariables_Indicator));
            }

            public Task<IList<Tables.Variables>> Variables_GetVariablesAccessibleFromScopeAsync(Int32? Server_Id = null, Int32? Environment_Id = null, Int32? ServerRole_Id = null, String Variable_Name = null, YNIndicator? ExpandRolesAndEnvironments_Indicator = null, YNIndicator? IncludeSystemVariables_Indicator = null)
            {
                return this.ExecuteTableAsync<Tables.Variables>("Variables_GetVariablesAccessibleFromScope", ArgFactory.Variables_GetVariablesAccessibleFromScope(Server_Id, Environment_Id, ServerRole_Id, Variable_Name, ExpandRolesAndEnvironments_Indicator, IncludeSystemVariables_Indicator));
            }

            /// <summary>
            /// A narrower form of the scope query that sends only the three scope ids, with no name
            /// filter and no indicators.
            /// </summary>
            public IEnumerable<Tables.Variables> Variables_GetVariablesForScope(Int32? Server_Id = null, Int32? Environment_Id = null, Int32? ServerRole_Id = null)
            {
                return this.EnumerateTable<Tables.Variables>("Variables_GetVariablesForScope", ArgFactory.Variables_GetVariablesForScope(Server_Id, Environment_Id, ServerRole_Id));
            }

            public Task<IList<Tables.Variables>> Variables_GetVariablesForScopeAsync(Int32? Server_Id = null, Int32? Environment_Id = null, Int32? ServerRole_Id = null)
            {
                return this.ExecuteTableAsync<Tables.Variables>("Variables_GetVariablesForScope", ArgFactory.Variables_GetVariablesForScope(Server_Id, Environment_Id, ServerRole_Id));
            }

            private static partial class ArgFactory
            {
                public static GenericDbParameter[] AgentConnections_CreateConnection(String FromAddress_Text, Int32? AgentConnection_Id = null)
                {
                    // The declared length 2 must equal the number of initializers, and the
                    // compiler rejects a mismatch. Every parameter shown in ArgFactory passes -1
                    // as its size.
                    return new GenericDbParameter[2]
                    {
                        new GenericDbParameter("@FromAddress_Text", DbType.AnsiString, -1, ParameterDirection.Input, FromAddress_Text)
                        , new GenericDbParameter("@AgentConnection_Id", DbType.Int32, -1, ParameterDirection.InputOutput, AgentConnection_Id)
                    }
                    ;
                }

                /// <summary>
                /// The procedure has no parameters, so this returns an empty parameter array from
                /// PrivobexLib.EmptyArray instead of a filled one.
                /// </summary>
                public static GenericDbParameter[] AgentConnections_DeactivateAll()
                {
                    return PrivobexLib.EmptyArray<GenericDbParameter>();
                }

                /// <summary>
                /// Builds a single Input parameter. Unlike in CreateConnection, the connection id
                /// here only goes into the procedure.
                /// </summary>
                public static GenericDbParameter[] AgentConnections_DeleteConnection(Int32? AgentConnection_Id)
                {
                    return new GenericDbParameter[1]
                    {
                        new GenericDbParameter("@AgentConnection_Id", DbType.Int32, -1, ParameterDirection.Input, AgentConnection_Id)
                    }
                    ;
                }

                /// <summary>
                /// Max_Count defaults to null, and a null is sent as the parameter value rather
                /// than being left out.
                /// </summary>
                public static GenericDbParameter[] AgentConnections_GetConnections(Int32? Max_Count = null)
                {
                    return new GenericDbParameter[1]
                    {
                        new GenericDbParameter("@Max_Count", DbType.Int32, -1, ParameterDirection.Input, Max_Count)
                    }
                    ;
                }

                /// <summary>
                /// Builds four Input parameters, each with its own DbType: Int32 for the id,
                /// DateTime for the nullable disconnect time, AnsiStringFixedLength (fixed-length,
                /// non-Unicode) for the status code, and String (Unicode) for the free text. Each
                /// name, including its @ prefix, must match the name the procedure declares.
                /// </summary>
                public static GenericDbParameter[] AgentConnections_UpdateConnection(Int32? AgentConnection_Id, DateTime? Disconnected_Date, String ConnectionStatus_Code, String Details_Text)
                {
                    return new GenericDbParameter[4]
                    {
                        new GenericDbParameter("@AgentConnection_Id", DbType.Int32, -1, ParameterDirection.Input, AgentConnection_Id)
                        , new GenericDbParameter("@Disconnected_Date", DbType.DateTime, -1, ParameterDirection.Input, Disconnected_Date)
                        , new GenericDbParameter("@ConnectionStatus_Code", DbType.AnsiStringFixedLength, -1, ParameterDirection.Input, ConnectionStatus_Code)
                        , new GenericDbParameter("@Details_Text", DbType.String, -1, ParameterDirection.Input, Details_Text)
                    }
                    ;
                }

                /// <summary>
                /// Sends the key text as AnsiString, the description as Unicode String and the
                /// configuration as Xml. ApiKey_Id comes last, is InputOutput and defaults to null,
                /// the same layout as CreateConnection's id.
                /// </summary>
                public static GenericDbParameter[] ApiKeys_CreateOrUpdateApiKey(String ApiKey_Text, String ApiKey_Description, String ApiKey_Configuration, Int32? ApiKey_Id = null)
                {
                    return new GenericDbParameter[4]
                    {
                        new GenericDbParameter("@ApiKey_Text", DbType.AnsiString, -1, ParameterDirection.Input, ApiKey_Text)
                        , new GenericDbParameter("@ApiKey_Description", DbType.String, -1, ParameterDirection.Input, ApiKey_Description)
                        , new GenericDbParameter("@ApiKey_Configuration", DbType.Xml, -1, ParameterDirection.Input, ApiKey_Configuration)
                        , new GenericDbParameter("@ApiKey_Id", DbType.Int32, -1, ParameterDirection.InputOutput, ApiKey_Id)
                    }
                    ;
                }

            }


        }
    }

}

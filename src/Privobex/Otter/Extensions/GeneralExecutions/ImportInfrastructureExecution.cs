/*
 * Reads a JSON snapshot of roles, environments and servers, matches it by name (ignoring case)
 * against the infrastructure already stored, and creates or updates whatever differs, all inside
 * one database transaction. ExecuteAsync deserializes and validates the snapshot, builds name maps
 * and loads the current state. It then processes roles, environments and servers in that order,
 * because server writes use the role and environment ids that the earlier steps set on the
 * imported models. With Mirror set, each import step is followed by deleting the stored items of
 * that kind whose names are absent from the snapshot. With IncludeVariables set, each item's
 * variables are synced the same way, and DryRun logs every planned change but skips the writes and
 * the commit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Inedo.Diagnostics;
using Privobex.IO;
using static Privobex.Otter.Data.DB;
using Privobex.Otter.GeneralExecutions;
using Privobex.Otter.Infrastructure;
using Inedo.Serialization;
using Newtonsoft.Json;

namespace Privobex.Otter.Extensions.GeneralExecutions
{
    /// <summary>
    /// The four private fields are set in ExecuteAsync and then read by the private step methods,
    /// so those methods only work after ExecuteAsync has assigned them; the persistent properties
    /// carry the job's options.
    /// </summary>
    public sealed class ImportInfrastructureExecution : GeneralExecution
    {
        /// <summary>
        /// Stored infrastructure as loaded at the start of the transaction; ImportEnvironmentsAsync
        /// later replaces its environment list with one that also holds the environments it
        /// created.
        /// </summary>
        private AllInfrastructureJsonModel current;
        /// <summary>
        /// Parsed snapshot; the Id property of each imported role, environment and server is
        /// overwritten with its database id as the steps run, and later steps read those ids back.
        /// </summary>
        private AllInfrastructureJsonModel imported;
        /// <summary>
        /// Imported name to imported role model; ImportServersAsync uses it to turn a server's role
        /// names into the ids assigned during ImportRolesAsync.
        /// </summary>
        private Dictionary<string, RoleJsonModel> importedRoleMap;
        private Dictionary<string, EnvironmentJsonModel> importedEnvironmentMap;

        /// <summary>
        /// Raw JSON bytes of the snapshot, decoded as UTF-8; a null array makes the MemoryStream
        /// constructor throw before anything is logged as failed.
        /// </summary>
        [Persistent]
        public byte[] InfrastructureJson { get; set; }
        /// <summary>
        /// When true, stored roles, environments and servers whose names do not appear in the
        /// snapshot are deleted after the matching import step.
        /// </summary>
        [Persistent]
        public bool Mirror { get; set; }
        /// <summary>
        /// When true, every change is still logged, but no create, update or delete call is made
        /// and the transaction is never committed.
        /// </summary>
        [Persistent]
        public bool DryRun { get; set; }
        /// <summary>
        /// Controls whether per-item variables are created, updated and removed; the items
        /// themselves are imported either way.
        /// </summary>
        [Persistent]
        public bool IncludeVariables { get; set; }
        /// <summary>
        /// Adds debug messages for items and variables found unchanged.
        /// </summary>
        [Persistent]
        public bool Verbose { get; set; }

        /// <summary>
        /// Order matters: roles and environments must be imported before servers, since server
        /// writes look up the ids those steps stored on the imported models.
        /// </summary>
        public override async Task ExecuteAsync(IGeneralExecutionContext context)
        {
            context.Log.LogDebug("Starting infrastructure import...");
            if (this.Mirror)
                context.Log.LogInformation("Mirroring enabled; infrastructure will be deleted if it is not defined in imported configuration.");
            if (this.IncludeVariables)
                context.Log.LogDebug("Variables will be imported.");
            else
                context.Log.LogDebug("Variables will be skipped.");
            if (this.DryRun)
                context.Log.LogWarning("Dry run mode is enabled; infrastruture changes will not be saved.");

            // The JSON is streamed from the byte array into the serializer, so no intermediate
            // string is built; the MemoryStream is opened read-only.
            using (var stream = new MemoryStream(this.InfrastructureJson, false))
            using (var reader = new StreamReader(stream, PrivobexLib.UTF8Encoding))
            using (var jsonReader = new JsonTextReader(reader))
            {
                this.imported = new JsonSerializer().Deserialize<AllInfrastructureJsonModel>(jsonReader);
            }

            // A validation failure is logged and ends the run before any database work; exceptions
            // of other types are not caught here.
            try
            {
                this.imported.ValidateForImport();
            }
            catch (InvalidOperationException ex)
            {
                context.Log.LogError("Imported configuration failed validation: " + ex.Message);
                return;
            }

            // ToDictionary throws if two imported names are equal ignoring case, so names must be
            // unique case-insensitively for the run to proceed.
            this.importedRoleMap = this.imported.Roles.ToDictionary(r => r.Name, StringComparer.OrdinalIgnoreCase);
            this.importedEnvironmentMap = this.imported.Environments.ToDictionary(e => e.Name, StringComparer.OrdinalIgnoreCase);

            using (var db = new Context())
            {
                // All reads and writes below share this transaction, so a failure in any step
                // leaves the earlier steps uncommitted.
                db.BeginTransaction();

                var result = await db.Infrastructure_GetInfrastructureAsync().ConfigureAwait(false);
                // The snapshot of stored data is taken inside the transaction, so every later
                // comparison works against one consistent view.
                this.current = new AllInfrastructureJsonModel(result);

                using (var scope = context.Log.CreateChildScope("Import Roles"))
                    await this.ImportRolesAsync(db, scope).ConfigureAwait(false);

                if (this.Mirror)
                {
                    using (var scope = context.Log.CreateChildScope("Delete Roles"))
                        await this.DeleteRolesAsync(db, scope).ConfigureAwait(false);
                }

                using (var scope = context.Log.CreateChildScope("Import Environments"))
                    await this.ImportEnvironmentsAsync(db, scope).ConfigureAwait(false);

                if (this.Mirror)
                {
                    using (var scope = context.Log.CreateChildScope("Delete Environments"))
                        await this.DeleteEnvironmentsAsync(db, scope).ConfigureAwait(false);
                }

                // Servers go last because their role and environment ids come from importedRoleMap
                // and importedEnvironmentMap, whose Id values the earlier steps filled in.
                using (var scope = context.Log.CreateChildScope("Import Servers"))
                    await this.ImportServersAsync(db, scope).ConfigureAwait(false);

                if (this.Mirror)
                {
                    using (var scope = context.Log.CreateChildScope("Delete Servers"))
                        await this.DeleteServersAsync(db, scope).ConfigureAwait(false);
                }

                // Only a non-dry run commits; a dry run leaves the transaction open when the
                // context is disposed.
                if (!this.DryRun)
                {
                    context.Log.LogDebug("Committing transaction...");
                    db.CommitTransaction();
                }

                context.Log.LogInformation("Import complete.");
            }
        }

        /// <summary>
        /// Works in two passes: the first creates each missing role by name only, so every role has
        /// an id before dependencies are written as ids in the second. For example, if new role A
        /// depends on new role B, pass one creates both and pass two writes A with B's id.
        /// </summary>
        private async Task ImportRolesAsync(Context db, Execution.ScopedExecutionLog log)
        {
            var currentLookup = this.current.Roles.ToDictionary(r => r.Name, StringComparer.OrdinalIgnoreCase);

            // create roles
            foreach (var importedRole in this.imported.Roles)
            {
                if (!currentLookup.ContainsKey(importedRole.Name))
                {
                    // Under DryRun no row is created, so the lookup entry carries the placeholder
                    // id -1 instead of a database id.
                    int id = -1;
                    if (!this.DryRun)
                        id = (await db.ServerRoles_CreateOrUpdateServerRoleAsync(importedRole.Name, null, null, null, null, null, null).ConfigureAwait(false)).Value;

                    // Adding the new role to currentLookup lets pass two resolve dependency names
                    // to it and compare it as a stored role with no dependencies.
                    currentLookup[importedRole.Name] = new RoleJsonModel
                    {
                        Id = id,
                        Name = importedRole.Name,
                        Dependencies = new string[0]
                    };
                }
            }

            // update roles once they all have ids
            foreach (var importedRole in this.imported.Roles)
            {
                using (var roleScope = log.CreateChildScope("Import " + importedRole.Name))
                {
                    var currentRole = currentLookup.GetValueOrDefault(importedRole.Name);
                    // A role that differs from its stored counterpart is written; an unchanged one
                    // just has the stored id copied onto the imported model.
                    if (!RoleJsonModel.Equals(currentRole, importedRole))
                    {
                        if (currentRole == null)
                            roleScope.LogInformation("Creating role " + importedRole.Name + "...");
                        else
                            roleScope.LogInformation($"Updating role {importedRole.Name} (id={currentRole.Id})...");

                        if (!this.DryRun)
                        {
                            // The role's description and raft are kept, and its dependencies are
                            // set to the imported ones.
                            var existing = currentRole?.Id > 0 ? await db.ServerRoles_GetServerRoleAsync(currentRole.Id).ConfigureAwait(false) : null;
                            // Dependency names are mapped through currentLookup to ids and joined
                            // with commas; for example, dependencies "web" and "db" with ids 4 and
                            // 7 give "4,7". A name that matches neither a stored nor an imported
                            // role throws KeyNotFoundException.
                            var dependencyIds = string.Join(",", (importedRole.Dependencies ?? new string[0]).Select(d => currentLookup[d].Id));
                            int? id = await db.ServerRoles_CreateOrUpdateServerRoleAsync(importedRole.Name, existing?.Description_Text, existing?.Raft_Id, null, dependencyIds, null, currentRole?.Id).ConfigureAwait(false);
                            // The returned id is kept on the imported role so server import and
                            // variable calls address the right role.
                            importedRole.Id = id.Value;
                        }
                    }
                    else
                    {
                        if (this.Verbose)
                            roleScope.LogDebug($"Role {currentRole.Name} (id={currentRole.Id}) has not changed.");
                        importedRole.Id = currentRole.Id;
                    }

                    // The save callback takes its scope from importedRole.Id at call time rather
                    // than from its first parameter, so it relies on the id set just above.
                    if (this.IncludeVariables)
                    {
                        await this.ImportVariablesAsync(
                            db,
                            currentRole,
                            importedRole,
                            (id, name, value) => db.Variables_CreateOrUpdateVariableAsync(name, value.TypeCode, PrivobexLib.UTF8Encoding.GetBytes(value.Value), ServerRole_Id: importedRole.Id, Sensitive_Indicator: value.Sensitive),
                            roleScope
                        ).ConfigureAwait(false);
                        // The id lookup loads every variable of the role's scope and picks the
                        // first whose name matches ignoring case.
                        await this.DeleteVariablesAsync(
                            db,
                            currentRole,
                            importedRole,
                            async name => (await db.Variables_GetVariablesForScopeAsync(ServerRole_Id: importedRole.Id))
                                .Where(v => string.Equals(v.Variable_Name, name, StringComparison.OrdinalIgnoreCase))
                                .Select(v => v.Variable_Id)
                                .FirstOrDefault(),
                            roleScope
                        ).ConfigureAwait(false);
                    }
                }
            }
        }
        /// <summary>
        /// Compares the roles loaded at the start against the imported names; roles created in this
        /// run are in the snapshot and so are never deleted here.
        /// </summary>
        private async Task DeleteRolesAsync(Context db, Execution.ScopedExecutionLog log)
        {
            var importedLookup = this.imported.Roles.Select(r => r.Name).ToHashSet(StringComparer.OrdinalIgnoreCase);
            foreach (var role in this.current.Roles)
            {
                if (!importedLookup.Contains(role.Name))
                {
                    log.LogInformation("Deleting role " + role.Name + "...");
                    if (!this.DryRun)
                        await db.ServerRoles_DeleteServerRoleAsync(role.Id).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Uses two passes so a parent environment named in the snapshot already has an id when its
        /// child is written. Scopes opened in pass one for new environments are kept and reused in
        /// pass two, so all messages for one environment appear in one scope.
        /// </summary>
        private async Task ImportEnvironmentsAsync(Context db, Execution.ScopedExecutionLog log)
        {
            var currentLookup = this.current.Environments.ToDictionary(e => e.Name, StringComparer.OrdinalIgnoreCase);
            var scopeLookup = new Dictionary<string, Execution.ScopedExecutionLog>(StringComparer.OrdinalIgnoreCase);

            // create environments
            foreach (var importedEnv in this.imported.Environments)
            {
                if (!currentLookup.ContainsKey(importedEnv.Name))
                {
                    var scope = log.CreateChildScope("Import " + importedEnv.Name);
                    scopeLookup.Add(importedEnv.Name, scope);

                    scope.LogInformation("Creating environment " + importedEnv.Name + "...");
                    if (!this.DryRun)
                    {
                        // Unlike roles, a new environment is created here without a parent; the
                        // parent is set in pass two.
                        var id = await db.Environments_CreateOrUpdateEnvironmentAsync(importedEnv.Name, null, null, null).ConfigureAwait(false);
                        currentLookup[importedEnv.Name] = new EnvironmentJsonModel
                        {
                            Id = id.Value,
                            Name = importedEnv.Name
                        };
                    }
                    else
                    {
                        currentLookup[importedEnv.Name] = new EnvironmentJsonModel
                        {
                            Id = -1,
                            Name = importedEnv.Name
                        };
                    }
                }
            }

            // update environments once they all have ids
            foreach (var importedEnv in this.imported.Environments)
            {
                var scope = scopeLookup.GetValueOrDefault(importedEnv.Name) ?? log.CreateChildScope("Import " + importedEnv.Name);
                try
                {
                    var currentEnv = currentLookup.GetValueOrDefault(importedEnv.Name);
                    if (!EnvironmentJsonModel.Equals(currentEnv, importedEnv))
                    {
                        // currentEnv is never null here, because pass one added every imported
                        // name missing from currentLookup.
                        scope.LogInformation($"Updating environment {importedEnv.Name} (id={currentEnv.Id})...");

                        EnvironmentJsonModel parent = null;
                        if (!string.IsNullOrEmpty(importedEnv.ParentEnvironmentName))
                        {
                            // The parent is resolved from stored and newly created environments,
                            // so it may appear anywhere in the snapshot; an unknown parent throws,
                            // skipping the commit and propagating out of ExecuteAsync.
                            parent = currentLookup.GetValueOrDefault(importedEnv.ParentEnvironmentName);
                            if (parent == null)
                                throw new InvalidOperationException("Could not resolve parent environment name " + importedEnv.ParentEnvironmentName);
                        }

                        if (!this.DryRun)
                        {
                            var id = await db.Environments_CreateOrUpdateEnvironmentAsync(importedEnv.Name, null, parent?.Id, AH.NullIf(currentEnv.Id, 0)).ConfigureAwait(false);
                            // The returned id is stored on the imported environment for server
                            // import and for the variable callbacks below.
                            importedEnv.Id = id.Value;
                        }
                    }
                    else
                    {
                        if (this.Verbose)
                            scope.LogDebug($"Environment {currentEnv.Name} (id={currentEnv.Id}) has not changed.");
                        importedEnv.Id = currentEnv.Id;
                    }

                    // Variables are handled as for roles, scoped by importedEnv.Id, which is set
                    // above before the callbacks run.
                    if (this.IncludeVariables)
                    {
                        await this.ImportVariablesAsync(
                            db,
                            currentEnv,
                            importedEnv,
                            (id, name, value) => db.Variables_CreateOrUpdateVariableAsync(name, value.TypeCode, PrivobexLib.UTF8Encoding.GetBytes(value.Value), Environment_Id: importedEnv.Id, Sensitive_Indicator: value.Sensitive),
                            scope
                        ).ConfigureAwait(false);
                        await this.DeleteVariablesAsync(
                            db,
                            currentEnv,
                            importedEnv,
                            async name => (await db.Variables_GetVariablesForScopeAsync(Environment_Id: importedEnv.Id))
                                .Where(v => string.Equals(v.Variable_Name, name, StringComparison.OrdinalIgnoreCase))
                                .Select(v => v.Variable_Id)
                                .FirstOrDefault(),
                            scope
                        ).ConfigureAwait(false);
                    }
                }
                finally
                {
                    // Disposes whichever scope was used, whether it was opened in pass one or just
                    // above, even when parent resolution throws.
                    if (scope != null)
                        scope.Dispose();
                }
            }

            // Replacing the list makes the current model include environments created in pass one,
            // with their real or placeholder ids.
            this.current.Environments = currentLookup.Values.ToArray();
        }
        /// <summary>
        /// Walks the environment list as replaced by ImportEnvironmentsAsync; environments created
        /// in this run are named in the snapshot and so stay.
        /// </summary>
        private async Task DeleteEnvironmentsAsync(Context db, Execution.ScopedExecutionLog log)
        {
            var importedLookup = this.imported.Environments.Select(e => e.Name).ToHashSet(StringComparer.OrdinalIgnoreCase);
            foreach (var environment in this.current.Environments)
            {
                if (!importedLookup.Contains(environment.Name))
                {
                    log.LogInformation("Deleting environment " + environment.Name + "...");
                    if (!this.DryRun)
                        await db.Environments_DeleteEnvironmentAsync(environment.Id).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// A single pass is enough because servers reference only roles and environments, which
        /// earlier steps have already created.
        /// </summary>
        private async Task ImportServersAsync(Context db, Execution.ScopedExecutionLog log)
        {
            // Name lookup of stored servers; a null result below means the imported server is new
            // and is created with no id.
            var currentLookup = this.current.Servers.ToDictionary(s => s.Name, StringComparer.OrdinalIgnoreCase);

            foreach (var importedServer in this.imported.Servers)
            {
                using (var serverScope = log.CreateChildScope("Import " + importedServer.Name))
                {
                    var currentServer = currentLookup.GetValueOrDefault(importedServer.Name);
                    if (!ServerJsonModel.Equals(currentServer, importedServer))
                    {
                        if (currentServer == null)
                            serverScope.LogInformation("Creating server " + importedServer.Name + "...");
                        else
                            serverScope.LogInformation($"Updating server {importedServer.Name} (id={currentServer.Id})...");

                        if (!this.DryRun)
                        {
                            var id = await db.Servers_CreateOrUpdateServerAsync(
                                importedServer.Name,
                                ServerJsonModel.GetDriftCode(importedServer.Drift),
                                string.Join(",", importedServer.Roles.Select(r => this.importedRoleMap[r].Id)),
                                string.Join(",", importedServer.Environments.Select(e => this.importedEnvironmentMap[e].Id)),
                                importedServer.GetAgentXml(),
                                importedServer.Active,
                                null,
                                currentServer?.Id
                            ).ConfigureAwait(false);
                            // The returned id is kept so the variable callbacks below are scoped
                            // to this server.
                            importedServer.Id = id.Value;
                        }
                    }
                    else
                    {
                        if (this.Verbose)
                            serverScope.LogDebug($"Server {currentServer.Name} (id={currentServer.Id}) has not changed.");
                        importedServer.Id = currentServer.Id;
                    }

                    // Variables are synced only after the server's id is settled, since both
                    // callbacks read importedServer.Id.
                    if (this.IncludeVariables)
                    {
                        await this.ImportVariablesAsync(
                            db,
                            currentServer,
                            importedServer,
                            (id, name, value) => db.Variables_CreateOrUpdateVariableAsync(name, value.TypeCode, PrivobexLib.UTF8Encoding.GetBytes(value.Value), Server_Id: importedServer.Id, Sensitive_Indicator: value.Sensitive),
                            serverScope
                        ).ConfigureAwait(false);
                        await this.DeleteVariablesAsync(
                            db,
                            currentServer,
                            importedServer,
                            async name => (await db.Variables_GetVariablesForScopeAsync(Server_Id: importedServer.Id))
                                .Where(v => string.Equals(v.Variable_Name, name, StringComparison.OrdinalIgnoreCase))
                                .Select(v => v.Variable_Id)
                                .FirstOrDefault(),
                            serverScope
                        ).ConfigureAwait(false);
                    }
                }
            }
        }
        /// <summary>
        /// Compares the servers loaded at the start against the imported names and removes those
        /// missing from the snapshot.
        /// </summary>
        private async Task DeleteServersAsync(Context db, Execution.ScopedExecutionLog log)
        {
            var importedLookup = this.imported.Servers.Select(s => s.Name).ToHashSet(StringComparer.OrdinalIgnoreCase);
            foreach (var server in this.current.Servers)
            {
                if (!importedLookup.Contains(server.Name))
                {
                    log.LogInformation("Deleting server " + server.Name + "...");
                    if (!this.DryRun)
                        await db.Servers_DeleteServerAsync(server.Id).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// When there is no stored item, an empty dictionary stands in, so every imported variable
        /// counts as new. A variable is saved when it is missing from the stored set or its value
        /// differs.
        /// </summary>
        private async Task ImportVariablesAsync(Context db, InfrastructureModelBase current, InfrastructureModelBase imported, Func<int, string, VariableValueJsonModel, Task> saveVariableAsync, Execution.ScopedExecutionLog log)
        {
            var currentVars = current?.Variables ?? new Dictionary<string, VariableValueJsonModel>();
            foreach (var importedVariable in imported.Variables)
            {
                if (!currentVars.TryGetValue(importedVariable.Key, out var currentVar) || !currentVar.Equals(importedVariable.Value))
                {
                    // A failed TryGetValue leaves currentVar at its default value, and that
                    // default is what separates the create message from the update message.
                    if (currentVar.Equals(default(VariableValueJsonModel)))
                        log.LogInformation($"Creating variable {importedVariable.Key}={(importedVariable.Value.Sensitive ? "(sensitive)" : importedVariable.Value.Value)}...");
                    else
                        log.LogInformation($"Updating variable {importedVariable.Key} ({(currentVar.Sensitive || importedVariable.Value.Sensitive ? "(sensitive)" : currentVar.Value + " -> " + importedVariable.Value.Value)})...");

                    // The callback receives imported.Id, the name and the full value; each
                    // caller's callback decides which scope the write goes to.
                    if (!this.DryRun)
                        await saveVariableAsync(imported.Id, importedVariable.Key, importedVariable.Value).ConfigureAwait(false);
                }
                else if (this.Verbose)
                {
                    log.LogDebug($"Variable {importedVariable.Key} has not changed.");
                }
            }
        }
        /// <summary>
        /// Removes stored variables whose names are not keys of the imported item's variables.
        /// Unlike items, this runs whenever IncludeVariables is set, not only under Mirror.
        /// </summary>
        private async Task DeleteVariablesAsync(Context db, InfrastructureModelBase current, InfrastructureModelBase imported, Func<string, Task<int?>> getVariableIdAsync, Execution.ScopedExecutionLog log)
        {
            var currentVars = current?.Variables ?? new Dictionary<string, VariableValueJsonModel>();
            foreach (var currentVariable in currentVars)
            {
                if (!imported.Variables.ContainsKey(currentVariable.Key))
                {
                    log.LogDebug("Deleting variable " + currentVariable.Key + "...");
                    if (!this.DryRun)
                    {
                        // The id is looked up by name at delete time through the caller's
                        // callback.
                        var id = await getVariableIdAsync(currentVariable.Key);
                        // A null id means no stored variable matched, which is logged at debug
                        // level instead of raising an error.
                        if (id != null)
                            await db.Variables_DeleteVariableAsync(id);
                        else
                            log.LogDebug($"Variable {currentVariable.Key} was not found.");
                    }
                }
            }
        }
    }
}

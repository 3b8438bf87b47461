/*
 * Builds the OtterScript plan for one server. It expands the requested roles with their
 * dependencies, loads each role's script from its raft and compiles it, and wraps each non-empty
 * script, with the role's collect operations, in a role context statement. All of these sit inside
 * a single server context statement. A static MemoryCache keeps compiled role scripts, keyed by
 * role and raft, and the role dependency lookup, each for five minutes. Null is returned when a
 * raft can't be opened, a script fails to compile, or there is nothing to run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Inedo.Diagnostics;
using Privobex.Extensibility.RaftRepositories;
using Inedo.ExecutionEngine;
using Inedo.ExecutionEngine.Parser;
using static Privobex.Otter.Data.DB;
using Privobex.Otter.Data.Tables;
using Inedo.ExecutionEngine.Parser.Processor;
using System.Runtime.Caching;

namespace Privobex.Otter.Servers
{
    public static class ServerPlanBuilder
    {
        /// <summary>
        /// Shared by every call: it holds both compiled role scripts and the dependency lookup, and
        /// each entry expires five minutes after it is set.
        /// </summary>
        private static MemoryCache cache = new MemoryCache(nameof(ServerPlanBuilder));

        public static void ClearCache()
        {
            // Disposing and replacing the cache drops all cached scripts and the dependency lookup
            // at once, so the next build reloads them.
            cache?.Dispose();
            cache = new MemoryCache(nameof(ServerPlanBuilder));
        }

        public static async ValueTask<SetContextStatement> BuildConfigureServerStatementAsync(Servers_Extended server, IList<IServerRole> serverRoles, ILogSink log = null, bool useCache = true)
        {
            log?.LogDebug($"Building OtterScript configuration for server \"{server.Server_Name}\" to target {serverRoles.Count} roles...");

            var serverPlan = new List<Statement>();

            // Passing true asks for the expanded role set to be topologically sorted over the
            // dependency lookup, which fixes the order of role blocks in the plan.
            foreach (var serverRole in GetRolesAndDependencies(serverRoles, true))
            {
                // Role and raft ids form the key, with 0 for the default raft. For example, role
                // 12 in the default raft gives "12.0" and in raft 3 gives "12.3".
                var cacheKey = $"{serverRole.ServerRole_Id}.{serverRole.Raft_Id ?? 0}";

                object script;
                if (useCache && cache.Contains(cacheKey))
                {
                    script = cache.Get(cacheKey);
                }
                else
                {
                    // The using declaration disposes the raft when this else block ends, after the
                    // script has been read and compiled.
                    using var raft = serverRole.Raft_Id == null ? Factory.CreateDefaultRaft() : Factory.CreateRaft(serverRole.Raft_Id.Value);
                    if (raft == null)
                    {
                        log?.LogError($"Cannot open the raft (ID={serverRole.Raft_Id}) associated with role {serverRole.ServerRole_Name}.");
                        return null;
                    }

                    var item = await raft.GetRaftItemAsync(RaftItemType.Role, serverRole.ServerRole_Name);
                    if (item == null)
                    {
                        // A plain object stands for a role with no script in the raft. It is
                        // cached like a script but is not a ScriptProcessorOutput, so the role is
                        // skipped below without another raft lookup until it expires.
                        script = new object();
                    }
                    else
                    {
                        using var stream = item.OpenRead();
                        script = Compiler.Compile(stream);
                    }

                    // Failed compile output is cached too, so the same errors are reported for up
                    // to five minutes without recompiling.
                    if (useCache)
                        cache.Set(cacheKey, script, DateTimeOffset.Now.AddMinutes(5));
                }

                if (script is ScriptProcessorOutput processorOutput)
                {
                    // A null Script marks a failed compile. The whole build then returns null
                    // rather than a partial plan.
                    if (processorOutput.Script == null)
                    {
                        foreach (var err in processorOutput.Errors)
                            log?.LogError(err.ToString());

                        log?.LogError("Error processing role configuration script for " + server.Server_Name + ": " + serverRole.ServerRole_Name);

                        return null;
                    }

                    var collectStatements = GetCollectStatements(serverRole.CollectOperations_Csv, log).ToList();
                    // A role with neither script statements nor collect operations adds no block.
                    // Otherwise its collect operations run first, then the script, and an
                    // AwaitStatement ends the block.
                    if (processorOutput.Script.Statements.Count > 0 || collectStatements.Count > 0)
                    {
                        serverPlan.Add(
                            new SetContextStatement(
                                "role",
                                serverRole.ServerRole_Name,
                                new ScopedStatementBlock(
                                    collectStatements.Concat(processorOutput.Script.Statements).Concat(new[] { new AwaitStatement() }),
                                    processorOutput.Script.Templates.Values
                                )
                            )
                            { Description = serverRole.ServerRole_Name }
                        );
                    }
                }
            }

            // Server-level collect operations go into an unnamed block after all role blocks.
            var serverCollectStatements = GetCollectStatements(server.CollectOperations_Csv, log).ToList();
            if (serverCollectStatements.Count > 0)
            {
                serverPlan.Add(
                    new AnonymousBlockStatement(new ScopedStatementBlock(serverCollectStatements))
                    {
                        Description = "Additional Collection"
                    }
                );
            }

            // An empty plan returns null, the same value as a failure; only the log tells the two
            // apart.
            if (serverPlan.Count > 0)
            {
                return new SetContextStatement("server", server.Server_Name, new ScopedStatementBlock(serverPlan))
                {
                    Description = server.Server_Name
                };
            }

            log?.LogDebug("Nothing to do for server " + server.Server_Name);
            return null;
        }
        private static IEnumerable<IServerRole> GetRolesAndDependencies(IEnumerable<IServerRole> roles, bool sort)
        {
            // The lookup maps a role id to the roles it depends on and is built from two database
            // queries. It is cached under a fixed key shared by all servers.
            var dependencyLookup = GetFromCache("RoleDependencyLookup", () => {
                using var c = new Context();
                var allRoles = c.ServerRoles_GetServerRolesSlim().ToSortedList(r => r.ServerRole_Id);
                return c.ServerRoles_GetServerRoleDependencies().ToLookup(d => d.ServerRole_Id, d => (IServerRole)allRoles[d.DependsOn_ServerRole_Id]);
            });

            // Roles are matched by id through ServerRoleComparer, so separate instances of one
            // role count as the same role.
            var allRolesResult = roles.GetAllDependenciesInclusive(r => dependencyLookup[r.ServerRole_Id], new ServerRoleComparer());
            if (sort) return allRolesResult.TopologicalSort(r => dependencyLookup[r.ServerRole_Id], new ServerRoleComparer());
            else return allRolesResult.ToList();
        }

        private sealed class ServerRoleComparer : IEqualityComparer<IServerRole>
        {
            /// <summary>
            /// Only ids are compared, and two nulls are equal.
            /// </summary>
            public bool Equals(IServerRole x, IServerRole y) => x?.ServerRole_Id == y?.ServerRole_Id;
            public int GetHashCode(IServerRole obj) => obj?.ServerRole_Id.GetHashCode() ?? 0;
        }

        /// <summary>
        /// Gets an item with the specified key from the cache.
        /// </summary>
        /// <param name="key">Key identifying the cached item.</param>
        /// <param name="valueFactory">Function used to populate the cache if an item does not exist.</param>
        /// <returns>Cached value.</returns>
        private static T GetFromCache<T>(string key, Func<T> valueFactory) where T : class
        {
            var newValue = cache.Get(key);
            if (newValue is T value)
                return value;
            // DBNull marks a cached null, so a factory that returned null is not run again until
            // the entry expires.
            if (newValue is DBNull)
                return null;

            value = valueFactory();
            cache.Set(key, value ?? (object)DBNull.Value, DateTimeOffset.Now.AddMinutes(5));
            return value;
        }

        private static IEnumerable<Statement> GetCollectStatements(string csv, ILogSink log)
        {
            // A null csv counts as empty and blank entries are skipped. For example, "A::B,, "
            // yields only "A::B".
            foreach (var operationStr in (csv ?? string.Empty).Split(',').Where(s => !string.IsNullOrWhiteSpace(s)))
            {
                var qualifiedName = QualifiedName.TryParse(operationStr);
                // Names that fail to parse or match no loaded operation are logged as warnings and
                // dropped, so the plan still builds without them.
                if (qualifiedName == null || ExtensionsManager.TryGetOperation(qualifiedName.Namespace, qualifiedName.Name) == null)
                {
                    log?.LogWarning($"Unknown collect statement \"{operationStr}\". Some packages may not be collected - an extension may be missing.");
                }
                else
                {
                    // The iterator runs lazily, so warnings appear when it is enumerated; the
                    // callers do this once with ToList.
                    yield return new ActionStatement(qualifiedName);
                }
            }
        }
    }
}

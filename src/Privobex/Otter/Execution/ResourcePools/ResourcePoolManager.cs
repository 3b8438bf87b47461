/*
 * Process-wide registry of server pools, keyed by role name with case ignored; a null role maps to
 * the empty string, the pool spanning all servers. Pools are created on first acquire and dropped
 * once a release leaves them with no holders or waiters. Every method locks Acquisitions first and
 * then calls into a pool, which takes its own lock, so the two locks are always taken in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Inedo.Diagnostics;
using Privobex.Extensibility.Operations;
using Privobex.Otter.Data;

namespace Privobex.Otter.Execution.ResourcePools
{
    public sealed class ResourcePoolManager
    {
        private static Lazy<ResourcePoolManager> instance = new Lazy<ResourcePoolManager>(() => new ResourcePoolManager());
        private SortedList<string, ResourcePoolInfo> Acquisitions = new SortedList<string, ResourcePoolInfo>(StringComparer.OrdinalIgnoreCase);

        private ResourcePoolManager()
        {
        }

        /// <summary>
        /// Created on first access through Lazy, whose default mode is thread-safe.
        /// </summary>
        public static ResourcePoolManager Instance => instance.Value;

        public Task<ServerInfo> AcquireServerAsync(string roleName, IOperationExecutionContext context)
        {
            // Null and empty role names share the global pool.
            roleName = roleName ?? string.Empty;
            lock (this.Acquisitions)
            {
                ResourcePoolInfo pool = this.Acquisitions.GetValueOrDefault(roleName);
                if (pool == null)
                {
                    pool = new ResourcePoolInfo(roleName);
                    this.Acquisitions.Add(roleName, pool);
                }

                // The returned task may already be complete with a server, or may wait in the
                // pool's queue.
                return pool.AcquireAsync(context);
            }
        }
        public void ReleaseServer(string serverName, string roleName, IOperationExecutionContext context)
        {
            roleName = roleName ?? string.Empty;

            if (string.IsNullOrEmpty(serverName))
                throw new ArgumentNullException(nameof(serverName));
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            // The server is looked up by name so that it can be matched by ID against the held
            // servers.
            var server = DB.Context.Default.Servers_GetServerSlim(Server_Name: serverName);
            if (server == null)
                throw new ServerReleaseException(serverName, "Server was not found in Otter.");

            var serverInfo = new ServerInfo(server);

            lock (this.Acquisitions)
            {
                if (this.Acquisitions.TryGetValue(roleName, out var pool))
                {
                    // The pool is removed when this release leaves it empty.
                    if (!pool.Release(serverInfo))
                        this.Acquisitions.Remove(roleName);
                }
                else
                {
                    throw new ServerReleaseException(serverName, "There are no acquisitions for the specified role " + AH.CoalesceString(roleName, "(global)"));
                }
            }
        }

        public void ReleaseAllForExecution(int executionId)
        {
            lock (this.Acquisitions)
            {
                var toRemove = new List<string>();

                // Empty pools are collected and removed after the loop, because the list cannot
                // change while it is being enumerated.
                foreach (var pool in this.Acquisitions.Values)
                {
                    if (!pool.Release(executionId))
                        toRemove.Add(pool.RoleName);
                }

                foreach (var roleName in toRemove)
                    this.Acquisitions.Remove(roleName);
            }
        }

        public IReadOnlyList<ServerInfo> GetAcquisitionsForRole(string roleName)
        {
            lock (this.Acquisitions)
            {
                var pool = this.Acquisitions.GetValueOrDefault(roleName ?? string.Empty);
                if (pool == null)
                    return new ServerInfo[0];

                // Returns a copy, so later acquisitions do not alter the list the caller holds.
                return pool.Acquired.Keys.ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Writes each pool's held servers with their execution IDs, and its waiting entries, to
        /// the log at debug level.
        /// </summary>
        public void LogAcquisitions(ILogSink log)
        {
            lock (this.Acquisitions)
            {
                LogSink.LogDebug(log, "Total acquisitions: " + this.Acquisitions.Count.ToString());
                foreach (var acquisition in this.Acquisitions)
                {
                    LogSink.LogDebug(log, "Role: " + AH.CoalesceString(acquisition.Key, "(global)"));
                    LogSink.LogDebug(log, "\tAcquired servers:");
                    foreach (var server in acquisition.Value.Acquired)
                        LogSink.LogDebug(log, $"\t - Server: {server.Key.Name}; ID={server.Key.Id}; ExecId: {server.Value}");

                    LogSink.LogDebug(log, "\tQueued count: " + acquisition.Value.Queued.Count.ToString());
                    foreach (var queued in acquisition.Value.Queued)
                        LogSink.LogDebug(log, "\t - " + queued.ToString());
                }
            }
        }
    }
}

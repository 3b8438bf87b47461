/*
 * Tracks which servers of one role are held by which execution, and which executions are waiting
 * for one. AcquireAsync hands out a free server or queues the caller. Both Release overloads free
 * servers and then call NotifyWaiting, which gives freed servers to queued executions in queue
 * order. All state changes happen under syncLock, and the server list is read again from the
 * database on every acquire and notify.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privobex.Data;
using Privobex.Extensibility.Operations;
using Privobex.Otter.Data;
using Privobex.Otter.Data.Tables;

namespace Privobex.Otter.Execution.ResourcePools
{
    internal sealed class ResourcePoolInfo
    {
        private readonly object syncLock = new object();

        public ResourcePoolInfo(string roleName)
        {
            this.RoleName = roleName;
        }

        public string RoleName { get; }
        /// <summary>
        /// Maps each held server to the ID of the execution holding it; ServerInfo keys sort and
        /// match by server ID.
        /// </summary>
        public SortedList<ServerInfo, int> Acquired { get; } = new SortedList<ServerInfo, int>();
        public List<QueuedExecutionInfo> Queued { get; } = new List<QueuedExecutionInfo>();

        public Task<ServerInfo> AcquireAsync(IOperationExecutionContext context)
        {
            // Read outside the lock; an empty role name means every server (see GetServers).
            var servers = GetServers(this.RoleName);
            if (servers.Count == 0)
                throw new System.InvalidOperationException("The specified server pool has no servers.");

            lock (this.syncLock)
            {
                // An execution that already holds a server of this pool gets that same server back
                // rather than a second one.
                foreach (var server in servers)
                {
                    if (this.Acquired.TryGetValue(server, out int heldBy) && heldBy == context.ExecutionId)
                        return Task.FromResult(server);
                }
                // Otherwise the first unheld server, in database order, is claimed.
                foreach (var server in servers)
                {
                    if (!this.Acquired.ContainsKey(server))
                    {
                        this.Acquired[server] = context.ExecutionId;
                        return Task.FromResult(server);
                    }
                }

                // A repeated call from an execution that is already waiting returns its existing
                // task, so it is queued only once.
                foreach (var queued in this.Queued)
                {
                    if (queued.ExecutionId == context.ExecutionId)
                        return queued.Task;
                }

                var info = new QueuedExecutionInfo(context.ExecutionId, context.CancellationToken);
                this.Queued.Add(info);

                return info.Task;
            }
        }
        /// <summary>
        /// Drops every server and queue entry of the execution, then offers freed servers to the
        /// rest. Returns false when the pool holds and queues nothing, which the manager uses to
        /// discard it.
        /// </summary>
        public bool Release(int executionId)
        {
            lock (this.syncLock)
            {
                var toRemove = new List<ServerInfo>();
                foreach (var acquisition in this.Acquired)
                {
                    if (acquisition.Value == executionId)
                        toRemove.Add(acquisition.Key);
                }
                foreach (var server in toRemove)
                    this.Acquired.Remove(server);


                var queuedToRemove = new List<QueuedExecutionInfo>();
                foreach (var queued in this.Queued)
                {
                    if (queued.ExecutionId == executionId)
                        queuedToRemove.Add(queued);
                }
                foreach (var queued in queuedToRemove)
                {
                    this.Queued.Remove(queued);
                }
                if (this.Queued.Count > 0)
                {
                    NotifyWaiting();
                }

                return this.Acquired.Count > 0 || this.Queued.Count > 0;
            }
        }
        /// <summary>
        /// Frees the server whatever execution holds it. An unheld server changes nothing, but
        /// still triggers a notify when others are waiting.
        /// </summary>
        public bool Release(ServerInfo server)
        {
            lock (this.syncLock)
            {
                if (this.Acquired.TryGetValue(server, out _))
                    this.Acquired.Remove(server);

                if (this.Queued.Count > 0)
                    NotifyWaiting();

                return this.Acquired.Count > 0 || this.Queued.Count > 0;
            }
        }

        /// <summary>
        /// Expects the caller to hold syncLock. If the role now has no servers, every waiter fails
        /// and the queue is cleared. Otherwise each waiter in order takes the first unheld server,
        /// so with one free server and two waiters, only the first is served.
        /// </summary>
        private void NotifyWaiting()
        {
            var servers = GetServers(this.RoleName);

            if (servers.Count == 0)
            {
                foreach (var queued in this.Queued)
                    queued.SetException(new System.InvalidOperationException("The specified server pool has no servers."));
                this.Queued.Clear();
                return;
            }

            var toRemove = new List<QueuedExecutionInfo>();
            foreach (var queued in this.Queued)
            {
                foreach (var server in servers)
                {
                    if (!this.Acquired.ContainsKey(server))
                    {
                        this.Acquired[server] = queued.ExecutionId;
                        toRemove.Add(queued);
                        queued.SetComplete(server);
                        break;
                    }
                }
            }

            foreach (var queued in toRemove)
                this.Queued.Remove(queued);
        }

        private static IList<ServerInfo> GetServers(string roleName)
        {
            if (string.IsNullOrEmpty(roleName))
                return DB.Context.Default.Servers_GetServersSlim().Select(s => new ServerInfo(s)).ToList();
            else
                return DB.Context.Default.Servers_GetServersByRoleName(roleName).Select(s => new ServerInfo(s)).ToList();
        }
    }
}

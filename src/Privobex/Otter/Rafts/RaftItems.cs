using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Otter.Data;

namespace Privobex.Otter.Rafts
{
    /// <summary>
    /// Provides methods for retrieving and updating rafts and their items.
    /// </summary>
    public static class RaftItems
    {
        /// <summary>
        /// Attempts to load an item from the specified raft, logging an error if it cannot be found.
        /// </summary>
        /// <param name="itemId">The item identifier.</param>
        /// <param name="version">The version of the item to load.</param>
        /// <returns>The raft item or null if it could not be loaded.</returns>
        public static RaftItemLoadResults GetItem(RaftItemId itemId, string version = null)
        {
            RaftItemLoadResults detached;
            using (var source = new RaftItemSource(true))
            {
                RaftItemLoadResults loaded = source.GetItem(itemId, version);
                // detach from the rafts that was created in this method; if we don't do this,
                // the raft data will be disposed with the raft but the caller still wants to 
                // have access to its content (e.g. calls GetContentBytes or WriteToFile)
                detached = loaded.Detach();
            }
            // Returned after the source is disposed. The detached copy no longer depends on it.
            return detached;
        }
        /// <summary>
        /// Attempts to load an item from the specified raft, logging an error if it cannot be found.
        /// </summary>
        /// <param name="itemType">The type of item to load.</param>
        /// <param name="scopedName">Raft scoped name of the item.</param>
        /// <param name="version">The version of the item to load.</param>
        /// <returns>The raft item or null if it could not be loaded.</returns>
        public static RaftItemLoadResults GetItem(RaftItemType itemType, string scopedName, string version = null)
            => GetItem(RaftItemId.Parse(itemType, scopedName), version);

        /// <summary>
        /// Asynchronously attempts to load an item from the specified raft, logging an error if it cannot be found.
        /// </summary>
        /// <param name="itemId">The item identifier.</param>
        /// <param name="version">The version of the item to load.</param>
        /// <returns>The raft item or null if it could not be loaded.</returns>
        public static async Task<RaftItemLoadResults> GetItemAsync(RaftItemId itemId, string version = null)
        {
            using (var source = new RaftItemSource(true))
            {
                // Awaiting inside the using keeps the source open until the load completes. Detach
                // runs before disposal.
                RaftItemLoadResults loaded = await source.GetItemAsync(itemId, version).ConfigureAwait(false);
                // detach from the rafts that was created in this method; if we don't do this,
                // the raft data will be disposed with the raft but the caller still wants to 
                // have access to its content (e.g. calls GetContentBytes or WriteToFile)
                return loaded.Detach();
            }
        }
        /// <summary>
        /// Asynchronously attempts to load an item from the specified raft, logging an error if it cannot be found.
        /// </summary>
        /// <param name="itemType">The type of item to load.</param>
        /// <param name="scopedName">Raft scoped name of the item.</param>
        /// <param name="version">The version of the item to load.</param>
        /// <returns>The raft item or null if it could not be loaded.</returns>
        public static Task<RaftItemLoadResults> GetItemAsync(RaftItemType itemType, string scopedName, string version = null)
            => GetItemAsync(RaftItemId.Parse(itemType, scopedName), version);

        /// <summary>
        /// Returns a list of items of the specified type from the specified raft.
        /// </summary>
        /// <param name="raftId">The raft to use when loading the items.</param>
        /// <param name="itemType">The type of item to get.</param>
        /// <param name="additionalItemTypes">Additional item types to include.</param>
        public static IReadOnlyList<RaftItemLoadResults> GetItems(RaftId raftId, RaftItemType itemType, params RaftItemType[] additionalItemTypes)
        {
            using (var source = new RaftItemSource())
            {
                // ToList forces every item to be read and detached before the source is disposed.
                // A lazy sequence would be enumerated after disposal.
                return
                    source.GetItems(raftId, itemType, additionalItemTypes)
                    .Select(i => i.Detach())
                    .ToList();
            }
        }
        /// <summary>
        /// Asynchronously returns a list of items of the specified type from the specified raft.
        /// </summary>
        /// <param name="raftId">The raft to use when loading the items.</param>
        /// <param name="itemType">The type of item to get.</param>
        /// <param name="additionalItemTypes">Additional item types to include.</param>
        public static async Task<IReadOnlyList<RaftItemLoadResults>> GetItemsAsync(RaftId raftId, RaftItemType itemType, params RaftItemType[] additionalItemTypes)
        {
            using (var source = new RaftItemSource())
            {
                return
                    (await source.GetItemsAsync(raftId, itemType, additionalItemTypes).ConfigureAwait(false))
                    .Select(i => i.Detach())
                    .ToList();
            }
        }
        /// <summary>
        /// Returns a list of items of the specified type from ALL rafts (including the default raft).
        /// </summary>
        /// <param name="itemType">The type of item to get.</param>
        /// <param name="additionalItemTypes">Additional item types to include.</param>
        public static IReadOnlyList<RaftItemLoadResults> GetAllItems(RaftItemType itemType, params RaftItemType[] additionalItemTypes)
        {
            // The raft list is read before the source is opened. Every raft's items are then
            // fetched through the one shared source.
            var rafts = DB.Rafts_GetRafts();
            using (var source = new RaftItemSource())
            {
                return
                    rafts.SelectMany(r => source.GetItems(r.RaftId(), itemType, additionalItemTypes))
                    .Select(i => i.Detach())
                    .ToList();
            }
        }
        /// <summary>
        /// Asynchronously returns a list of items of the specified type from ALL rafts (including the default raft).
        /// </summary>
        /// <param name="itemType">The type of item to get.</param>
        /// <param name="additionalItemTypes">Additional item types to include.</param>
        public static async Task<IReadOnlyList<RaftItemLoadResults>> GetAllItemsAsync(RaftItemType itemType, params RaftItemType[] additionalItemTypes)
        {
            // Items are gathered raft by raft into one list. It is returned only after the source
            // is disposed, holding detached copies.
            var results = new List<RaftItemLoadResults>();

            using (var source = new RaftItemSource())
            {
                var rafts = await DB.Rafts_GetRaftsAsync().ConfigureAwait(false);
                foreach (var raft in rafts)
                {
                    // Each raft's batch is detached as soon as it is loaded, while the source is
                    // still open.
                    results.AddRange((await source.GetItemsAsync(raft.RaftId(), itemType, additionalItemTypes).ConfigureAwait(false)).Select(i => i.Detach()));
                }
            }

            return results;
        }

        /// <summary>
        /// Deletes an item from a raft, logging an error if the raft is read-only.
        /// </summary>
        /// <param name="itemId">The item identifier.</param>
        public static void DeleteItem(RaftItemId itemId)
        {
            // The source lives only for this one delete.
            using (var source = new RaftItemSource(true))
                source.DeleteItem(itemId);
        }
        /// <summary>
        /// Deletes an item from a raft, logging an error if the raft is read-only.
        /// </summary>
        /// <param name="itemType">The type of item to delete.</param>
        /// <param name="scopedName">Raft scoped name of the item to delete.</param>
        public static void DeleteItem(RaftItemType itemType, string scopedName)
            => DeleteItem(RaftItemId.Parse(itemType, scopedName));

        /// <summary>
        /// Asynchronously deletes an item from a raft, logging an error if the raft is read-only.
        /// </summary>
        /// <param name="itemId">The item identifier.</param>
        public static async Task DeleteItemAsync(RaftItemId itemId)
        {
            // Awaited inside the using so the source is not disposed while the delete is still
            // running.
            using (var source = new RaftItemSource(true))
                await source.DeleteItemAsync(itemId).ConfigureAwait(false);
        }
        /// <summary>
        /// Asynchronously deletes an item from a raft, logging an error if the raft is read-only.
        /// </summary>
        /// <param name="itemType">The type of item to delete.</param>
        /// <param name="scopedName">Raft scoped name of the item to delete.</param>
        public static Task DeleteItemAsync(RaftItemType itemType, string scopedName)
            => DeleteItemAsync(RaftItemId.Parse(itemType, scopedName));

        /// <summary>
        /// Opens and disposes its own source for each write.
        /// </summary>
        public static void WriteItem(RaftItemId itemId, string content)
        {
            using (var source = new RaftItemSource(true))
                source.WriteItem(itemId, content);
        }
        /// <summary>
        /// Parse throws FormatException for a malformed scoped name before any source is opened.
        /// </summary>
        public static void WriteItem(RaftItemType itemType, string scopedName, string contents)
            => WriteItem(RaftItemId.Parse(itemType, scopedName), contents);

        public static async Task WriteItemAsync(RaftItemId itemId, string content)
        {
            // Awaited inside the using so the write completes before the source is disposed.
            using (var source = new RaftItemSource(true))
                await source.WriteItemAsync(itemId, content).ConfigureAwait(false);
        }
        /// <summary>
        /// This method is not async, so a FormatException from Parse is thrown by the call itself
        /// rather than stored in the returned Task.
        /// </summary>
        public static Task WriteItemAsync(RaftItemType itemType, string scopedName, string contents)
            => WriteItemAsync(RaftItemId.Parse(itemType, scopedName), contents);
    }
}

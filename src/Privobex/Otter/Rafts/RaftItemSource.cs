using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Inedo.Diagnostics;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Otter.Data;
using Inedo.Security;

namespace Privobex.Otter.Rafts
{
    /// <summary>
    /// Provides methods for accessing and modifying raft items.
    /// </summary>
    /// <remarks>
    /// This class maintains a cache of opened rafts, so callers should ensure that this instance is
    /// disposed when no longer being used.
    /// </remarks>
    public sealed class RaftItemSource : IDisposable
    {
        /// <summary>
        /// Set only by the constructor; when true, each raft is synchronized once, the first time
        /// it is opened and cached.
        /// </summary>
        private readonly bool fetch;
        private bool disposed;
        /// <summary>
        /// Cache of opened rafts keyed by the numeric raft ID. Every access goes through GetRaft,
        /// which locks on this dictionary, and Dispose releases every entry.
        /// </summary>
        private readonly Dictionary<int, RaftRepository2> rafts = new Dictionary<int, RaftRepository2>();

        /// <summary>
        /// Initializes a new <see cref="RaftItemSource"/> instance.
        /// </summary>
        public RaftItemSource()
        {
        }

        /// <summary>
        /// Initializes a new <see cref="RaftItemSource"/> instance.
        /// </summary>
        /// <param name="fetch">Indicates whether Otter should fetch from remote raft sources before accessing items.</param>
        public RaftItemSource(bool fetch)
        {
            this.fetch = fetch;
        }

        /// <summary>
        /// Deletes an item from its raft and commits the change with the current user.
        /// </summary>
        /// <param name="itemId">Item to delete.</param>
        public void DeleteItem(RaftItemId itemId)
        {
            // A null raft means the factory could not create it; the delete then fails with an
            // exception, unlike GetItem, which reports the failure in its results.
            var raft = this.GetRaft(itemId);
            if (raft == null)
                throw new InvalidOperationException(string.Format("Raft for item \"{0}\" was not found.", itemId));

            // The delete is only made permanent by the commit that follows, which records the
            // current user as the author.
            raft.DeleteRaftItem(itemId.ItemType, itemId.ItemName);
            raft.Commit(UserContext.Current.UserInfo);
        }

        /// <summary>
        /// Deletes an item from its raft and commits the change with the current user.
        /// </summary>
        /// <param name="itemType">The type of the items.</param>
        /// <param name="scopedName">The full scoped name of the item, including the raft namespace (e.g. "IO/monitoring/scripts/check-cpu.bat").</param>
        public void DeleteItem(RaftItemType itemType, string scopedName)
        {
            this.DeleteItem(RaftItemId.Parse(itemType, scopedName));
        }

        /// <summary>
        /// Deletes an item from its raft and commits the change with the current user.
        /// </summary>
        /// <param name="itemId">Item to delete.</param>
        public async Task DeleteItemAsync(RaftItemId itemId)
        {
            var raft = this.GetRaft(itemId);
            if (raft == null)
                throw new InvalidOperationException(string.Format("Raft for item \"{0}\" was not found.", itemId));

            // The delete is awaited before the commit starts, so the commit always sees the
            // removed item.
            await raft.DeleteRaftItemAsync(itemId.ItemType, itemId.ItemName).ConfigureAwait(false);
            await raft.CommitAsync(UserContext.Current.UserInfo).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes an item from its raft and commits the change with the current user.
        /// </summary>
        /// <param name="itemType">The type of the items.</param>
        /// <param name="scopedName">The full scoped name of the item, including the raft namespace (e.g. "IO/monitoring/scripts/check-cpu.bat").</param>
        public Task DeleteItemAsync(RaftItemType itemType, string scopedName)
        {
            return this.DeleteItemAsync(RaftItemId.Parse(itemType, scopedName));
        }

        /// <summary>
        /// Gets an item from its raft.
        /// </summary>
        /// <param name="itemId">The ID of the item.</param>
        /// <param name="version">Optional version for Maven items.</param>
        /// <returns>Results of the item load.</returns>
        public RaftItemLoadResults GetItem(RaftItemId itemId, string version = null)
        {
            return this.GetItemInternal(itemId, version);
        }

        /// <summary>
        /// Gets an item from its raft.
        /// </summary>
        /// <param name="itemType">The type of the items.</param>
        /// <param name="scopedName">The full scoped name of the item, including the raft namespace (e.g. "IO/monitoring/scripts/check-cpu.bat").</param>
        /// <param name="version">Optional version for Maven items.</param>
        /// <returns>Results of the item load.</returns>
        public RaftItemLoadResults GetItem(RaftItemType itemType, string scopedName, string version = null)
        {
            return this.GetItemInternal(RaftItemId.Parse(itemType, scopedName), version);
        }

        /// <summary>
        /// Gets an item from its raft.
        /// </summary>
        /// <param name="itemId">The ID of the item.</param>
        /// <param name="version">Optional version for Maven items.</param>
        /// <returns>Results of the item load.</returns>
        public Task<RaftItemLoadResults> GetItemAsync(RaftItemId itemId, string version = null)
        {
            return this.GetItemInternalAsync(itemId, version);
        }

        /// <summary>
        /// Gets an item from its raft.
        /// </summary>
        /// <param name="itemType">The type of the items.</param>
        /// <param name="scopedName">The full scoped name of the item, including the raft namespace (e.g. "IO/monitoring/scripts/check-cpu.bat").</param>
        /// <param name="version">Optional version for Maven items.</param>
        /// <returns>Results of the item load.</returns>
        public Task<RaftItemLoadResults> GetItemAsync(RaftItemType itemType, string scopedName, string version = null)
        {
            return this.GetItemInternalAsync(RaftItemId.Parse(itemType, scopedName), version);
        }

        /// <summary>
        /// Gets items of a raft item type from a raft.
        /// </summary>
        /// <param name="raftId">The ID of the raft to get items from.</param>
        /// <param name="itemType">The type of the items to get.</param>
        /// <param name="additionalitemTypes">Additional item types to get.</param>
        public IEnumerable<RaftItemLoadResults> GetItems(RaftId raftId, RaftItemType itemType, params RaftItemType[] additionalitemTypes)
        {
            return this.GetItemsInternal(raftId, AdaptItemTypesToArray(itemType, additionalitemTypes));
        }

        /// <summary>
        /// Gets items of a raft item type from a raft.
        /// </summary>
        /// <param name="raftId">The ID of the raft to get items from.</param>
        /// <param name="itemType">The type of the items to get.</param>
        /// <param name="additionalitemTypes">Additional item types to get.</param>
        public Task<IEnumerable<RaftItemLoadResults>> GetItemsAsync(RaftId raftId, RaftItemType itemType, params RaftItemType[] additionalitemTypes)
        {
            return this.GetItemsInternalAsync(raftId, AdaptItemTypesToArray(itemType, additionalitemTypes));
        }

        /// <summary>
        /// Gets all items of a raft item type from every Otter raft.
        /// </summary>
        /// <param name="itemType">The type of the items to get.</param>
        /// <param name="additionalItemTypes">Additional item types to get.</param>
        public IEnumerable<RaftItemLoadResults> GetAllItems(RaftItemType itemType, params RaftItemType[] additionalItemTypes)
        {
            var results = Enumerable.Empty<RaftItemLoadResults>();
            foreach (var raftRecord in DB.Rafts_GetRafts())
            {
                // The wrapper defers and swallows errors from each raft's sequence, so one broken
                // raft ends only its own part of the listing. This loop opens no rafts; each raft
                // is opened only when the combined sequence is enumerated.
                results = results.Concat(FaultyEnum.YieldBreak(this.GetItems(raftRecord.RaftId(), itemType, additionalItemTypes))); //Defer exceptions.
            }
            return results;
        }
        /// <summary>
        /// Gets all items of a specified raft item type from every Otter raft. 
        /// We need this in our Services where we cannot access the raftid but only the item name.
        /// </summary>
        /// <param name="itemType">The type of the items to get.</param>
        /// <param name="additionalItemTypes">Additional item types to get.</param>
        public async Task<IEnumerable<RaftItemLoadResults>> GetAllItemsAsync(RaftItemType itemType, params RaftItemType[] additionalItemTypes)
        {
            IEnumerable<RaftItemLoadResults> results = Enumerable.Empty<RaftItemLoadResults>();
            // Unlike GetAllItems, each raft is opened and listed here before returning, so an
            // error for a raft is raised inside the loop rather than during enumeration.
            var rafts = await DB.Rafts_GetRaftsAsync().ConfigureAwait(false);
            foreach (var raftRecord in rafts)
            {
                //Defer exceptions.
                try
                {
                    // An exception from a single raft is swallowed, and that raft then adds
                    // nothing to the results.
                    var items = await this.GetItemsAsync(raftRecord.RaftId(), itemType, additionalItemTypes).ConfigureAwait(false);
                    results = results.Concat(items);
                }
                catch (Exception)
                {
                }
            }

            return results;
        }

        /// <summary>
        /// Creates or updates an item in its raft and commits the change local.
        /// </summary>
        /// <param name="itemId">The ID of the item to write new content to.</param>
        /// <param name="content">The content to write to the item.</param>
        public void WriteItem(RaftItemId itemId, string content)
        {
            var raft = this.GetRaft(itemId);
            if (raft == null)
                throw new InvalidOperationException(string.Format("Raft {0} not found.", itemId.RaftId));

            // Writing creates the item or overwrites it, and the commit after it records the
            // change under the current user.
            raft.WriteRaftItem(itemId.ItemType, itemId.ItemName, content);
            raft.Commit(UserContext.Current.UserInfo);
        }

        /// <summary>
        /// Creates or updates an item in its raft and commits the change local.
        /// </summary>
        /// <param name="itemType">The type of the item to write content to.</param>
        /// <param name="scopedName">The full scoped name of the item, including the raft namespace (e.g. "IO/monitoring/scripts/check-cpu.bat").</param>
        /// <param name="contents">The content to write to the item.</param>
        public void WriteItem(RaftItemType itemType, string scopedName, string contents)
        {
            this.WriteItem(RaftItemId.Parse(itemType, scopedName), contents);
        }

        /// <summary>
        /// Creates or updates an item in its raft and commits the change local.
        /// </summary>
        /// <param name="itemId">The ID of the item to write new content to.</param>
        /// <param name="content">The content to write to the item.</param>
        public async Task WriteItemAsync(RaftItemId itemId, string content)
        {
            var raft = this.GetRaft(itemId);
            if (raft == null)
                throw new InvalidOperationException(string.Format("Raft {0} not found.", itemId.RaftId));

            await raft.WriteRaftItemAsync(itemId.ItemType, itemId.ItemName, content).ConfigureAwait(false);
            await raft.CommitAsync(UserContext.Current.UserInfo).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates or updates an item in its raft and commits the change local.
        /// </summary>
        /// <param name="itemType">The type of the item to write content to.</param>
        /// <param name="scopedName">The full scoped name of the item, including the raft namespace (e.g. "IO/monitoring/scripts/check-cpu.bat").</param>
        /// <param name="contents">The content to write to the item.</param>
        public Task WriteItemAsync(RaftItemType itemType, string scopedName, string contents)
        {
            return this.WriteItemAsync(RaftItemId.Parse(itemType, scopedName), contents);
        }

        /// <summary>
        /// Frees all cached raft and connections.
        /// </summary>
        public void Dispose()
        {
            // A second Dispose call does nothing. Rafts are disposed before the cache is cleared,
            // so none is left open.
            if (!this.disposed)
            {
                foreach (var raft in this.rafts.Values)
                    raft.Dispose();

                this.rafts.Clear();

                this.disposed = true;
            }
        }

        private RaftItemLoadResults GetItemInternal(RaftItemId itemId, string version = null)
        {
            // Every failure, including a thrown exception, is returned as a results object
            // carrying the message, so GetItem never throws to its caller.
            try
            {
                var raft = this.GetRaft(itemId);
                if (raft == null)
                    return new RaftItemLoadResults(itemId, string.Format("Raft for item \"{0}\" was not found.", itemId));

                // A null, empty or whitespace version loads the unversioned item; any other value
                // is passed through as the requested version.
                var item = string.IsNullOrWhiteSpace(version) ? raft.GetRaftItem(itemId.ItemType, itemId.ItemName) : raft.GetRaftItem(itemId.ItemType, itemId.ItemName, version);
                if (item == null)
                    return new RaftItemLoadResults(itemId, string.Format("Item \"{0}\" was not found.", itemId));

                return new RaftItemLoadResults(raft, item);
            }
            catch (Exception ex)
            {
                return new RaftItemLoadResults(itemId, ex.Message);
            }
        }

        private async Task<RaftItemLoadResults> GetItemInternalAsync(RaftItemId itemId, string version = null)
        {
            try
            {
                var raft = this.GetRaft(itemId);
                if (raft == null)
                    return new RaftItemLoadResults(itemId, string.Format("Raft for item \"{0}\" was not found.", itemId));

                var item = string.IsNullOrWhiteSpace(version) ? await raft.GetRaftItemAsync(itemId.ItemType, itemId.ItemName).ConfigureAwait(false) : await raft.GetRaftItemAsync(itemId.ItemType, itemId.ItemName, version).ConfigureAwait(false);
                if (item == null)
                    return new RaftItemLoadResults(itemId, string.Format("Item \"{0}\" was not found.", itemId));

                return new RaftItemLoadResults(raft, item);
            }
            catch (Exception ex)
            {
                return new RaftItemLoadResults(itemId, ex.Message);
            }
        }

        /// <summary>
        /// This is an iterator, so the checks below, and the opening of the raft, run only on the
        /// first MoveNext and not when the method is called.
        /// </summary>
        private IEnumerable<RaftItemLoadResults> GetItemsInternal(RaftId raftId, RaftItemType[] itemTypes)
        {
            // A null array and an empty array both raise ArgumentNullException.
            if (itemTypes == null || itemTypes.Length == 0)
                throw new ArgumentNullException(nameof(itemTypes));

            var raft = this.GetRaft(raftId);
            if (raft == null)
                throw new InvalidOperationException(string.Format("Raft \"{0}\" was not found.", raftId));

            // With a single type, the raft is asked for that type only. With several, all items
            // are fetched and filtered below. For example, Script plus Plan lists every item and
            // keeps those two types.
            var items = (itemTypes.Length > 1) ? raft.GetRaftItems() : raft.GetRaftItems(itemTypes[0]);
            foreach (var item in items)
            {
                if (Array.IndexOf(itemTypes, item.ItemType) >= 0)
                {
                    yield return new RaftItemLoadResults(raft, item);
                }
            }
        }

        /// <summary>
        /// Unlike the synchronous version, the argument and raft checks run eagerly here; only the
        /// filtering inside GetResults is deferred.
        /// </summary>
        private async Task<IEnumerable<RaftItemLoadResults>> GetItemsInternalAsync(RaftId raftId, RaftItemType[] itemTypes)
        {
            if (itemTypes == null || itemTypes.Length == 0)
                throw new ArgumentNullException(nameof(itemTypes));

            var raft = this.GetRaft(raftId);
            if (raft == null)
                throw new InvalidOperationException(string.Format("Raft \"{0}\" was not found.", raftId));

            var items = (itemTypes.Length > 1) ? await raft.GetRaftItemsAsync().ConfigureAwait(false) : await raft.GetRaftItemsAsync(itemTypes[0]).ConfigureAwait(false);
            return GetResults(items, raft);
            IEnumerable<RaftItemLoadResults> GetResults(IEnumerable<RaftItem2> items, RaftRepository2 raft)
            {
                foreach (var item in items)
                {
                    if (Array.IndexOf(itemTypes, item.ItemType) >= 0)
                    {
                        yield return new RaftItemLoadResults(raft, item);
                    }
                }
            }
        }

        private RaftRepository2 GetRaft(RaftItemId raftItemId)
        {
            return this.GetRaft(raftItemId.RaftId);
        }

        private RaftRepository2 GetRaft(RaftId raftId)
        {
            // The lock makes the lookup, creation and insertion one step, so two threads asking
            // for the same raft get the same cached instance. The lock is held during the blocking
            // synchronize below.
            lock (this.rafts)
            {
                RaftRepository2 raft;
                if (this.rafts.TryGetValue(raftId.Id, out raft))
                    return raft;

                raft = Factory.CreateRaft(raftId);
                // A raft that fails to be created is not cached, so the next call tries to create
                // it again.
                if (raft == null)
                    return null;

                // The raft is cached before it is synchronized, so if synchronizing throws, the
                // unsynchronized raft stays cached and is not synchronized again.
                this.rafts.Add(raftId.Id, raft);

                if (this.fetch && raft is ISyncRaft syncRaft)
                    syncRaft.SynchronizeAsync((ILogSink)null).GetAwaiter().GetResult();

                return raft;
            }
        }

        private static RaftItemType[] AdaptItemTypesToArray(RaftItemType itemType, RaftItemType[] additionalItemTypes)
        {
            if (additionalItemTypes != null && additionalItemTypes.Length > 0)
            {
                // The primary type goes first, followed by the additional types in order. For
                // example, Script plus [Plan, Module] gives [Script, Plan, Module].
                var itemTypes = new RaftItemType[additionalItemTypes.Length + 1];
                itemTypes[0] = itemType;
                Array.Copy(additionalItemTypes, 0, itemTypes, 1, additionalItemTypes.Length);

                return itemTypes;
            }
            else
            {
                return new RaftItemType[] { itemType };
            }
        }

        /// <summary>
        /// Defers start exceptions, used in GetAllItems
        /// because importing would prevent entire loading of raft items
        /// https://www.c-sharpcorner.com/UploadFile/1d42da/deferred-exceptions-using-C-Sharp-Iterators/
        /// </summary>
        private static class FaultyEnum
        {
            public static IEnumerable<T> YieldBreak<T>(IEnumerable<T> enumerable)
            {
                // The wrapper is created inside the try block, so the finally clause disposes it
                // even when the consumer stops enumerating early.
                FaultyEnumerator<T> wrapper = null;
                try
                {
                    wrapper = new FaultyEnumerator<T>(enumerable);
                    while (wrapper.MoveNext())
                        yield return wrapper.Current;
                }
                finally
                {
                    if (wrapper != null)
                    {
                        ((IDisposable)wrapper).Dispose();
                    }
                }
            }

            sealed class FaultyEnumerator<T> : IEnumerator<T>
            {
                readonly IEnumerator<T> wrapped;
                T current;
                bool faulted;
                public FaultyEnumerator(IEnumerator<T> enumerator)
                {
                    if (enumerator == null)
                        throw new ArgumentNullException(nameof(enumerator));
                    wrapped = enumerator;
                }
                public FaultyEnumerator(IEnumerable<T> enumerable)
                {
                    if (enumerable == null)
                        throw new ArgumentNullException(nameof(enumerable));
                    try
                    {
                        // An exception from GetEnumerator is swallowed and marks the sequence as
                        // faulted, so it yields nothing.
                        wrapped = enumerable.GetEnumerator();
                    }
                    catch
                    {
                        faulted = true;
                    }
                }
                public T Current
                {
                    get { return this.current; }
                }
                object System.Collections.IEnumerator.Current
                {
                    get { return this.current; }
                }
                void IDisposable.Dispose()
                {
                    try
                    {
                        // If GetEnumerator threw, wrapped is null and the resulting exception here
                        // is swallowed as well.
                        wrapped.Dispose();
                    }
                    catch
                    {
                        // we don't care at this point
                    }
                }
                public bool MoveNext()
                {
                    // Once faulted, the enumerator stays ended, and any items already yielded are
                    // kept.
                    if (faulted)
                        return false;
                    try
                    {
                        if (wrapped.MoveNext())
                        {
                            this.current = wrapped.Current;
                            return true;
                        }
                    }
                    catch
                    {
                        faulted = true;
                    }
                    return false;
                }
                void System.Collections.IEnumerator.Reset()
                {
                    if (faulted)
                        return;
                    try
                    {
                        wrapped.Reset();
                    }
                    catch
                    {
                        faulted = true;
                    }
                }
            }
        }
    }
}

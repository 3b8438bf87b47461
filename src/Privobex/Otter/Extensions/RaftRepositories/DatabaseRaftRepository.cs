using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Extensibility.UserDirectories;
using Privobex.Otter.Data;
using Privobex.Otter.Data.Tables;

namespace Privobex.Otter.Extensions.RaftRepositories
{
    /// <summary>
    /// Raft whose items are stored in the database (a raft row with an empty configuration). Writes
    /// and deletes are held until Commit, which stores them under the committing user; every write
    /// of an item adds a version.
    /// </summary>
    public sealed class DatabaseRaftRepository : RaftRepository2
    {
        /// <summary>
        /// Holds one queued change per call, in call order. A null content marks a delete, and the
        /// same item may appear several times. Nothing reaches the database before CommitAsync.
        /// </summary>
        private readonly List<(RaftItemType type, string name, byte[] content)> pending = new List<(RaftItemType, string, byte[])>();

        /// <summary>
        /// The raft id is stored as given; nothing here checks that the raft exists.
        /// </summary>
        public DatabaseRaftRepository(int raftId)
        {
            this.RaftId = raftId;
        }

        public override bool SupportsVersioning => true;

        public override async Task<IEnumerable<RaftItem2>> GetRaftItemsAsync()
        {
            // The last argument is false, so listed rows come without content, and OpenRead loads
            // it on first use.
            var rows = await DB.Rafts_GetRaftItemsAsync(this.RaftId, null, null, false).ConfigureAwait(false);
            return rows.Select(r => (RaftItem2)new DatabaseRaftItem(this.RaftId, r, null, null)).ToList();
        }
        public override async Task<IEnumerable<RaftItem2>> GetRaftItemsAsync(RaftItemType type)
        {
            var rows = await DB.Rafts_GetRaftItemsAsync(this.RaftId, (int)type, null, false).ConfigureAwait(false);
            return rows.Select(r => (RaftItem2)new DatabaseRaftItem(this.RaftId, r, null, null)).ToList();
        }
        public override async Task<RaftItem2> GetRaftItemAsync(RaftItemType type, string name, string version)
        {
            // The item's own content is read only when it is the one returned.
            var row = (await DB.Rafts_GetRaftItemsAsync(this.RaftId, (int)type, name, string.IsNullOrWhiteSpace(version)).ConfigureAwait(false)).FirstOrDefault();
            if (row == null)
                return null;
            // No version asked means the active one, which the item row holds.
            if (string.IsNullOrWhiteSpace(version))
                return new DatabaseRaftItem(this.RaftId, row, null, row.Content_Bytes);

            // An unknown version means no item.
            var versions = await DB.Rafts_GetRaftItemVersionsAsync(row.RaftItem_Id).ConfigureAwait(false);
            // Versions match on their number as text after trimming, so " 3" finds version 3 but
            // "03" finds nothing.
            var selected = versions.FirstOrDefault(v => v.RaftItemVersion_Number.ToString() == version.Trim());
            return selected == null ? null : new DatabaseRaftItem(this.RaftId, row, selected, selected.Content_Bytes);
        }
        public override async Task<IEnumerable<RaftItemVersion>> GetRaftItemVersionsAsync(RaftItemType type, string name)
        {
            var row = (await DB.Rafts_GetRaftItemsAsync(this.RaftId, (int)type, name, false).ConfigureAwait(false)).FirstOrDefault();
            if (row == null)
                return Enumerable.Empty<RaftItemVersion>();

            var versions = await DB.Rafts_GetRaftItemVersionsAsync(row.RaftItem_Id).ConfigureAwait(false);
            // Stored dates are taken to be UTC. SpecifyKind only relabels them and does no
            // conversion.
            return versions
                .Select(v => new RaftItemVersion(v.RaftItemVersion_Number.ToString(), new DateTimeOffset(DateTime.SpecifyKind(v.ModifiedOn_Date, DateTimeKind.Utc)), v.ModifiedBy_User_Name))
                .ToList();
        }

        public override Task WriteRaftItemAsync(RaftItemType type, string name, string content)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            // Null content is stored as an empty array, so a write never looks like the null that
            // marks a delete.
            this.pending.Add((type, name, PrivobexLib.UTF8Encoding.GetBytes(content ?? string.Empty)));
            return Task.CompletedTask;
        }
        public override Task DeleteRaftItemAsync(RaftItemType type, string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            this.pending.Add((type, name, null));
            return Task.CompletedTask;
        }
        /// <summary>
        /// A null user commits the changes with a null user name.
        /// </summary>
        public override async Task CommitAsync(IUserDirectoryUser user)
        {
            // Changes are applied in the order they were made, so a write then a delete of the
            // same item leaves it deleted.
            foreach (var (type, name, content) in this.pending)
            {
                if (content == null)
                    await DB.Rafts_DeleteRaftItemAsync(this.RaftId, (int)type, name, false).ConfigureAwait(false);
                else
                    await DB.Rafts_CreateOrUpdateRaftItemAsync(this.RaftId, (int)type, name, DateTime.UtcNow, user?.Name, content).ConfigureAwait(false);
            }

            // The queue is cleared only after every change is applied. If a database call throws,
            // all entries stay queued, including those already applied.
            this.pending.Clear();
        }

        private sealed class DatabaseRaftItem : RaftItem2
        {
            private readonly int raftId;
            private byte[] content;

            public DatabaseRaftItem(int raftId, RaftItems_Extended row, RaftItemVersions version, byte[] content)
                : base((RaftItemType)row.RaftItemType_Code, row.RaftItem_Name)
            {
                this.raftId = raftId;
                this.content = content;
                // A specific version supplies its own date, user and number; otherwise the item
                // row's active version values are used.
                this.LastWriteTime = new DateTimeOffset(DateTime.SpecifyKind(version?.ModifiedOn_Date ?? row.ModifiedOn_Date, DateTimeKind.Utc));
                this.ModifiedByUser = version?.ModifiedBy_User_Name ?? row.ModifiedBy_User_Name;
                this.ItemVersion = (version?.RaftItemVersion_Number ?? row.ActiveVersion_Number).ToString();
            }

            public override DateTimeOffset LastWriteTime { get; }
            public override string ItemVersion { get; }
            public override string ModifiedByUser { get; }

            public override Stream OpenRead()
            {
                // A listed item carries no content; it is read on first use.
                if (this.content == null)
                {
                    var row = DB.Rafts_GetRaftItems(this.raftId, (int)this.ItemType, this.ItemName, true).FirstOrDefault();
                    // An item that is gone by the time it is read gives empty content rather than
                    // null. The bytes are cached, so later reads return the same content.
                    this.content = row?.Content_Bytes ?? new byte[0];
                }

                // The stream is not writable, so a reader cannot change the cached bytes.
                return new MemoryStream(this.content, false);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Extensibility.UserDirectories;

namespace Privobex.Otter.Extensions.RaftRepositories
{
    /// <summary>
    /// Presents a raft through the older <see cref="RaftRepository"/> contract. The wrapped raft is
    /// owned: disposing this disposes it.
    /// </summary>
    public sealed class LegacyRaftRepository : RaftRepository
    {
        private readonly RaftRepository2 raft;

        public LegacyRaftRepository(RaftRepository2 raft)
        {
            this.raft = raft ?? throw new ArgumentNullException(nameof(raft));
            // The name is copied once, so a later change to the inner raft's name is not seen
            // here.
            this.RaftName = raft.RaftName;
        }

        public override bool IsReadOnly => this.raft.IsReadOnly;
        public override bool SupportsVersioning => this.raft.SupportsVersioning;

        public override async Task<IEnumerable<RaftItem>> GetRaftItemsAsync() => (await this.raft.GetRaftItemsAsync().ConfigureAwait(false)).Select(ToRaftItem).ToList();
        public override async Task<IEnumerable<RaftItem>> GetRaftItemsAsync(RaftItemType type) => (await this.raft.GetRaftItemsAsync(type).ConfigureAwait(false)).Select(ToRaftItem).ToList();
        public override async Task<RaftItem> GetRaftItemAsync(RaftItemType type, string name, string version)
        {
            var item = await this.raft.GetRaftItemAsync(type, name, version).ConfigureAwait(false);
            return item == null ? null : ToRaftItem(item);
        }
        public override Task<IEnumerable<RaftItemVersion>> GetRaftItemVersionsAsync(RaftItemType type, string name) => this.raft.GetRaftItemVersionsAsync(type, name);

        /// <summary>
        /// Reading gives the item's content, or null when there is none. Writing collects the
        /// content and stores it in the raft when the stream is closed.
        /// </summary>
        public override async Task<Stream> OpenRaftItemAsync(RaftItemType type, string name, FileMode fileMode, FileAccess fileAccess, string version)
        {
            // Any access other than Read, including ReadWrite, gets a new empty stream; fileMode
            // and version do not change that.
            if (fileAccess == FileAccess.Read)
                return (await this.raft.GetRaftItemAsync(type, name, version).ConfigureAwait(false))?.OpenRead();

            // The collected bytes are decoded as UTF-8 text, because the inner raft's write takes
            // a string.
            return new WriteOnCloseStream(content => this.raft.WriteRaftItem(type, name, PrivobexLib.UTF8Encoding.GetString(content)));
        }

        public override Task DeleteRaftItemAsync(RaftItemType type, string name) => this.raft.DeleteRaftItemAsync(type, name);
        public override Task CommitAsync(IUserDirectoryUser user) => this.raft.CommitAsync(user);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this.raft.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// The version and content are not carried over to the older item type.
        /// </summary>
        private static RaftItem ToRaftItem(RaftItem2 item) => new RaftItem(item.ItemType, item.ItemName, item.LastWriteTime, item.ModifiedByUser);

        private sealed class WriteOnCloseStream : MemoryStream
        {
            private readonly Action<byte[]> write;
            private bool written;

            public WriteOnCloseStream(Action<byte[]> write) => this.write = write;

            protected override void Dispose(bool disposing)
            {
                if (disposing && !this.written)
                {
                    // Set before writing, so a second Dispose, or one after a write that threw,
                    // does not write again.
                    this.written = true;
                    this.write(this.ToArray());
                }

                base.Dispose(disposing);
            }
        }
    }
}

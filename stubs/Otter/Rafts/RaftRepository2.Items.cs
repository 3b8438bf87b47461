// Stand-in for the SDK's raft repository base (RaftRepository2, item access) and its item types: a raft is a
// named store of typed items (scripts, templates, roles...), optionally versioned.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Inedo.Diagnostics;
using Privobex;
using Privobex.Extensibility.UserDirectories;

namespace Privobex.Extensibility.RaftRepositories
{
    public enum RaftItemType
    {
        OtterScript = 1,
        OtterScriptModule = 2,
        Script = 3,
        Scripting = 4,
        Asset = 5,
        JobTemplate = 6,
        Role = 7
    }

    [Flags]
    public enum OpenRaftOptions
    {
        None = 0,
        ReadOnly = 1,
        TrustVersions = 2
    }

    /// <summary>A raft that can pull its content from a remote source.</summary>
    public interface ISyncRaft
    {
        Task SynchronizeAsync(ILogSink log);
    }

    public sealed class RaftItemVersion
    {
        public RaftItemVersion(string version, DateTimeOffset modifiedDate, string modifiedBy)
        {
            this.Version = version;
            this.ModifiedDate = modifiedDate;
            this.ModifiedBy = modifiedBy;
        }

        public string Version { get; }
        public DateTimeOffset ModifiedDate { get; }
        public string ModifiedBy { get; }
    }

    public abstract class RaftItem2
    {
        protected RaftItem2(RaftItemType itemType, string itemName)
        {
            this.ItemType = itemType;
            this.ItemName = itemName;
        }

        public RaftItemType ItemType { get; }
        public string ItemName { get; }
        public virtual DateTimeOffset LastWriteTime { get; }
        public virtual string ItemVersion { get; }
        public virtual string ModifiedByUser { get; }
        public virtual long? ItemSize => null;

        public abstract Stream OpenRead();
        public virtual TextReader OpenTextReader() => new StreamReader(this.OpenRead(), PrivobexLib.UTF8Encoding);
        public virtual byte[] ReadAllBytes()
        {
            using (var stream = this.OpenRead())
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }
        public virtual string ReadAllText()
        {
            using (var reader = this.OpenTextReader())
                return reader.ReadToEnd();
        }
    }

    /// <summary>
    /// Item access of the raft repository base (its id and name are in the base's other part).
    /// </summary>
    public abstract partial class RaftRepository2 : IDisposable
    {
        public virtual bool IsReadOnly => false;
        public virtual bool SupportsVersioning => false;

        public abstract Task<IEnumerable<RaftItem2>> GetRaftItemsAsync();
        public virtual async Task<IEnumerable<RaftItem2>> GetRaftItemsAsync(RaftItemType type) => (await this.GetRaftItemsAsync().ConfigureAwait(false)).Where(i => i.ItemType == type);
        public abstract Task<RaftItem2> GetRaftItemAsync(RaftItemType type, string name, string version);
        public Task<RaftItem2> GetRaftItemAsync(RaftItemType type, string name) => this.GetRaftItemAsync(type, name, null);
        public virtual Task<IEnumerable<RaftItemVersion>> GetRaftItemVersionsAsync(RaftItemType type, string name) => Task.FromResult(Enumerable.Empty<RaftItemVersion>());
        public abstract Task WriteRaftItemAsync(RaftItemType type, string name, string content);
        public abstract Task DeleteRaftItemAsync(RaftItemType type, string name);
        /// <summary>Makes pending writes and deletes permanent, recorded under the given user.</summary>
        public virtual Task CommitAsync(IUserDirectoryUser user) => Task.CompletedTask;

        public IEnumerable<RaftItem2> GetRaftItems() => this.GetRaftItemsAsync().GetAwaiter().GetResult();
        public IEnumerable<RaftItem2> GetRaftItems(RaftItemType type) => this.GetRaftItemsAsync(type).GetAwaiter().GetResult();
        public RaftItem2 GetRaftItem(RaftItemType type, string name) => this.GetRaftItemAsync(type, name, null).GetAwaiter().GetResult();
        public RaftItem2 GetRaftItem(RaftItemType type, string name, string version) => this.GetRaftItemAsync(type, name, version).GetAwaiter().GetResult();
        public IEnumerable<RaftItemVersion> GetRaftItemVersions(RaftItemType type, string name) => this.GetRaftItemVersionsAsync(type, name).GetAwaiter().GetResult();
        public void WriteRaftItem(RaftItemType type, string name, string content) => this.WriteRaftItemAsync(type, name, content).GetAwaiter().GetResult();
        public void DeleteRaftItem(RaftItemType type, string name) => this.DeleteRaftItemAsync(type, name).GetAwaiter().GetResult();
        public void Commit(IUserDirectoryUser user) => this.CommitAsync(user).GetAwaiter().GetResult();

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

// Stand-in for the SDK's older raft repository base (RaftRepository, RaftItem) and the result of
// testing a component's configuration (ConfigurationTestResult).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Inedo.ExecutionEngine;
using Privobex.Extensibility.UserDirectories;

namespace Privobex.Extensibility.RaftRepositories
{
    public sealed class RaftItem
    {
        public RaftItem(RaftItemType itemType, string itemName, DateTimeOffset lastWriteTime, string modifiedByUser = null)
        {
            this.ItemType = itemType;
            this.ItemName = itemName;
            this.LastWriteTime = lastWriteTime;
            this.ModifiedByUser = modifiedByUser;
        }

        public RaftItemType ItemType { get; }
        public string ItemName { get; }
        public DateTimeOffset LastWriteTime { get; }
        public string ModifiedByUser { get; }
    }

    /// <summary>
    /// The older raft contract: items are listed as <see cref="RaftItem"/> and their content is
    /// read and written through streams.
    /// </summary>
    public abstract class RaftRepository : IDisposable
    {
        public string RaftName { get; set; }
        public OpenRaftOptions OpenOptions { get; set; }
        public virtual bool IsReadOnly => false;
        public virtual bool SupportsVersioning => false;

        public abstract Task<IEnumerable<RaftItem>> GetRaftItemsAsync();
        public virtual async Task<IEnumerable<RaftItem>> GetRaftItemsAsync(RaftItemType type) => (await this.GetRaftItemsAsync().ConfigureAwait(false)).Where(i => i.ItemType == type);
        public abstract Task<RaftItem> GetRaftItemAsync(RaftItemType type, string name, string version);
        public virtual Task<IEnumerable<RaftItemVersion>> GetRaftItemVersionsAsync(RaftItemType type, string name) => Task.FromResult(Enumerable.Empty<RaftItemVersion>());
        public virtual Task<IReadOnlyDictionary<RuntimeVariableName, string>> GetVariablesAsync() => Task.FromResult<IReadOnlyDictionary<RuntimeVariableName, string>>(new Dictionary<RuntimeVariableName, string>());
        /// <summary>Opens an item's content; FileAccess.Write replaces it when the stream is closed.</summary>
        public abstract Task<Stream> OpenRaftItemAsync(RaftItemType type, string name, FileMode fileMode, FileAccess fileAccess, string version);
        public virtual Task<IEnumerable<string>> GetProjectsAsync(bool recursive) => Task.FromResult(Enumerable.Empty<string>());
        public virtual Task<RaftRepository> GetProjectScopedRaftRepositoryAsync(string project) => throw new NotSupportedException("This raft has no projects.");
        public abstract Task DeleteRaftItemAsync(RaftItemType type, string name);
        public virtual Task<bool> DeleteVariableAsync(RuntimeVariableName name) => throw new NotSupportedException("This raft has no variables.");
        public virtual Task SetVariableAsync(RuntimeVariableName name, string value) => throw new NotSupportedException("This raft has no variables.");
        public virtual Task CommitAsync(IUserDirectoryUser user) => Task.CompletedTask;
        public virtual Task<ConfigurationTestResult> TestConfigurationAsync() => Task.FromResult(ConfigurationTestResult.Success);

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

namespace Privobex.Extensibility
{
    public sealed class ConfigurationTestResult
    {
        private ConfigurationTestResult(IEnumerable<string> errors) => this.Errors = (errors ?? Enumerable.Empty<string>()).ToList().AsReadOnly();

        public static ConfigurationTestResult Success { get; } = new ConfigurationTestResult(null);
        public static ConfigurationTestResult Failure(IEnumerable<string> errors) => new ConfigurationTestResult(errors);

        public bool IsSuccess => this.Errors.Count == 0;
        public IReadOnlyList<string> Errors { get; }
    }
}

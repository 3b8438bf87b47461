using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Privobex.Extensibility;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Extensibility.ScriptLanguages;

namespace Privobex.Otter.Rafts
{
    /// <summary>
    /// Immutable structure containing the results of attempting to load a raft item.
    /// </summary>
    public readonly struct RaftItemLoadResults
    {
        private static readonly Dictionary<string, ScriptLanguageInfo> scriptingProviders = new Dictionary<string, ScriptLanguageInfo>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Holds a RaftItem2 when loaded or an ErrorInfo when not. A default instance holds null,
        /// so it neither exists nor has an error.
        /// </summary>
        private readonly object data;

        public RaftItemLoadResults(RaftRepository2 raft, RaftItem2 raftItem)
        {
            if (raft is null)
                throw new ArgumentNullException(nameof(raft));
            if (raftItem is null)
                throw new ArgumentNullException(nameof(raftItem));

            // Captures both the raft id and the name, so later reads of either need no cache
            // lookup.
            this.RaftItemId = RaftItemId.FromRaftItem(raftItem, new RaftId(raft.RaftId, raft.RaftName));
            this.data = raftItem;
            this.IsReadOnly = raft.IsReadOnly;
            this.SupportsVersioning = raft.SupportsVersioning;
        }
        public RaftItemLoadResults(RaftItemId raftItemId, string loadError)
        {
            if (raftItemId is null)
                throw new ArgumentNullException(nameof(raftItemId));
            if (loadError == null)
                throw new ArgumentNullException(nameof(loadError));

            this.RaftItemId = raftItemId;
            this.data = new ErrorInfo(raftItemId.ItemName, loadError);
            // Error results report the raft as writable and unversioned, since no raft was
            // consulted.
            this.IsReadOnly = false;
            this.SupportsVersioning = false;
        }
        public RaftItemLoadResults(string itemName, string loadError)
        {
            if (itemName is null)
                throw new ArgumentNullException(nameof(itemName));
            if (loadError == null)
                throw new ArgumentNullException(nameof(loadError));

            // With no identifier, ScopedName and ScriptDisplayName fall back to the plain item
            // name.
            this.RaftItemId = null;
            this.data = new ErrorInfo(itemName, loadError);
            this.IsReadOnly = false;
            this.SupportsVersioning = false;
        }
        private RaftItemLoadResults(RaftItemLoadResults original, RaftItem2 raftItem)
        {
            this.RaftItemId = original.RaftItemId;
            this.data = raftItem;
            this.IsReadOnly = original.IsReadOnly;
            this.SupportsVersioning = original.SupportsVersioning;
        }

        /// <summary>
        /// Identifier of the item.
        /// </summary>
        public RaftItemId RaftItemId { get; }
        /// <summary>
        /// Gets whether the raft is read-only and does not supporte reading and writing.
        /// </summary>
        public bool IsReadOnly { get; }
        /// <summary>
        /// Gets whether the raft supports (potentially) storing multiple versions of a raft item.
        /// </summary>
        public bool SupportsVersioning { get; }
        /// <summary>
        /// The raft item instance.
        /// </summary>
        public RaftItem2 Item => this.data as RaftItem2;
        /// <summary>
        /// Gets the raft's name
        /// </summary>
        public string Name => this.Item?.ItemName ?? this.RaftItemId?.ItemName ?? (this.data as ErrorInfo)?.Name;
        /// <summary>
        /// Gets the raft's potentially scoped name.
        /// </summary>
        public string ScopedName => this.RaftItemId?.ToScopedString() ?? this.Name;
        /// <summary>
        /// Gets the script name suitable for display in the UI.
        /// </summary>
        public string ScriptDisplayName => GetScriptDisplayName(this.RaftItemId) ?? this.Name;
        /// <summary>
        /// Gets the error message if an error occured loading the script.
        /// </summary>
        public string Error => (this.data as ErrorInfo)?.Message;

        /// <summary>
        /// Gets whether the item actually exists.
        /// </summary>
        public bool Exists => this.data is RaftItem2;
        /// <summary>
        /// The username of who last modified this item.
        /// </summary>
        public string ModifiedByUser => this.Item?.ModifiedByUser;
        /// <summary>
        /// Gets the time that the item was last written.
        /// </summary>
        public DateTimeOffset LastWriteTime => this.Item?.LastWriteTime ?? default;
        /// <summary>
        /// Gets a version string for the item.
        /// </summary>
        public string ItemVersion => this.Item?.ItemVersion;
        /// <summary>
        /// Gets the name of the raft item when the file was the one active at the time of access.
        /// </summary>
        public string ItemName => this.Item?.ItemName;

        /// <summary>
        /// Returns the name of the item to use in UI.
        /// </summary>
        public static string GetScriptDisplayName(RaftItemId id)
        {
            var type = id?.ItemType ?? default;
            // The comparison is true when id is null or the raft is the default, so only other
            // rafts get a "Raft::" prefix. For example, raft "Web" with OtterScript item "deploy"
            // gives "Web::deploy (OtterScript)".
            string scriptName = (id?.RaftId.IsDefault != false ? string.Empty : id.RaftId.Name + "::") + id?.ItemName;

            // A null id yields an empty name and returns null. Types other than the three script
            // types also return null, so callers fall back to Name.
            if (string.IsNullOrWhiteSpace(scriptName) || !(new[] { RaftItemType.Scripting, RaftItemType.OtterScript, RaftItemType.OtterScriptModule }.Contains(type)))
                return null;

            if (type == RaftItemType.Scripting)
            {
                // A language that cannot be resolved is shown as "Unknown Language" rather than
                // failing.
                string langName = Scripting.GetLanguageInfo(id)?.LanguageName;

                return scriptName + " (" + (langName ?? "Unknown Language") + ")";
            }
            else if (type == RaftItemType.OtterScriptModule)
            {
                return scriptName + " (OtterScript Module)";
            }
            else if (type == RaftItemType.OtterScript)
            {
                return scriptName + " (OtterScript)";
            }
            else
            {
                return scriptName + " (Unknown/Invalid)";
            }
        }

        /// <summary>
        /// Returns a new Result that has been diatched from the original raft item instance. This should be called before
        /// disposing the Raft so that the loaded item can continue to be used.
        /// </summary>
        public RaftItemLoadResults Detach()
        {
            // Error and default results have nothing to copy, and detaching twice would copy the
            // bytes again, so both cases return this unchanged.
            if (this.data is DetachedRaftItem || !(this.data is RaftItem2 item))
                return this;

            return new RaftItemLoadResults(this, new DetachedRaftItem(item));
        }

        private sealed class ErrorInfo
        {
            public ErrorInfo(string itemName, string loadError)
            {
                this.Name = itemName;
                this.Message = loadError;
            }

            public string Name { get; }
            public string Message { get; }
        }

        private sealed class DetachedRaftItem : RaftItem2
        {
            private readonly byte[] data;

            public DetachedRaftItem(RaftItem2 item)
                : base(item.ItemType, item.ItemName)
            {
                this.LastWriteTime = item.LastWriteTime;
                this.ItemVersion = item.ItemVersion;
                this.ModifiedByUser = item.ModifiedByUser;

                // Reads the whole content now, while the source item is still open. From then on
                // the item lives in memory, independent of its raft.
                this.data = item.ReadAllBytes();
            }

            public override DateTimeOffset LastWriteTime { get; }
            public override string ItemVersion { get; }
            public override string ModifiedByUser { get; }

            public override long? ItemSize => this.data.Length;

            /// <summary>
            /// Creates a fresh read-only stream per call, so each reader starts at the beginning
            /// and cannot alter the buffer.
            /// </summary>
            public override Stream OpenRead() => new MemoryStream(this.data, false);
            /// <summary>
            /// Decodes with the same UTF-8 encoding as ReadAllText.
            /// </summary>
            public override TextReader OpenTextReader() => new StreamReader(this.OpenRead(), PrivobexLib.UTF8Encoding);
            public override byte[] ReadAllBytes() => this.data;
            public override string ReadAllText() => PrivobexLib.UTF8Encoding.GetString(this.data);
        }
    }
}

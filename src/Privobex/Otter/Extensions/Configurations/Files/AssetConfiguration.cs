/*
 * Describes a raft asset placed in a target directory and compares a template against a collected
 * configuration. The comparison checks existence first, then that the raft and the item exist. It
 * then checks whether the item's last write time in the raft is within two seconds of the
 * collected LastWriteTimeUtc. The first mismatch found is returned as the only difference.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Inedo.Documentation;
using Inedo.ExecutionEngine.Executer;
using Privobex.Extensibility;
using Privobex.Extensibility.Configurations;
using Privobex.Extensibility.Operations;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Extensibility.Operations;
using Inedo.Serialization;
using Privobex.Web;

namespace Privobex.Otter.Extensions.Configurations.Files
{
    [DisplayName("Asset")]
    public sealed class AssetConfiguration : PersistedConfiguration, IExistential
    {
        [Required]
        [Persistent]
        [ScriptAlias("Name")]
        [DisplayName("Asset name")]
        public string AssetName { get; set; }
        [Persistent]
        [ScriptAlias("Raft")]
        [DisplayName("Raft name")]
        [SuggestableValue(typeof(RaftNameSuggestionProvider))]
        public string RaftName { get; set; }
        [Persistent]
        [ScriptAlias("Type")]
        [DisplayName("Asset type")]
        public RaftItemType? AssetType { get; set; }
        [Required]
        [Persistent]
        [ScriptAlias("Directory")]
        [DisplayName("Target directory")]
        public string TargetDirectory { get; set; }
        [Persistent]
        [ScriptAlias("FileName")]
        [DisplayName("Rename asset to")]
        [Description("The name of the file on disk located in the path specified by the Directory argument. If no file name is specified, the operation will use the asset file name.")]
        public string CustomFileName { get; set; }
        [Persistent]
        [DefaultValue(true)]
        [ScriptAlias("Exists")]
        public bool Exists { get; set; } = true;

        /// <summary>
        /// On the collected configuration, the timestamp that CompareAsync checks against the raft
        /// item's write time.
        /// </summary>
        [Persistent]
        public DateTime LastWriteTimeUtc { get; set; }

        /// <summary>
        /// A null part interpolates as empty, so RaftName "Default", no AssetType and AssetName
        /// "app.zip" give "Default::app.zip".
        /// </summary>
        public override string ConfigurationKey => $"{this.RaftName}:{this.AssetType}:{this.AssetName}";

        /// <summary>
        /// other must be an AssetConfiguration, or the cast throws InvalidCastException.
        /// </summary>
        public override async Task<ComparisonResult> CompareAsync(PersistedConfiguration other, IOperationCollectionContext context) => new ComparisonResult(await GetAssetConfigurationDifferencesAsync(this, (AssetConfiguration)other, context));

        private static async Task<IEnumerable<Difference>> GetAssetConfigurationDifferencesAsync(AssetConfiguration template, AssetConfiguration actual, IOperationCollectionContext context)
        {
            // When both sides say the asset is absent there is nothing left to compare; when they
            // disagree only Exists is reported.
            if (!template.Exists && !actual.Exists)
                return Enumerable.Empty<Difference>();
            else if (template.Exists != actual.Exists)
                return new[] { new Difference(nameof(Exists), template.Exists, actual.Exists) };

            // A null RaftName uses the default raft name; the raft is disposed when the using
            // block ends.
            string raftName = template.RaftName ?? RaftRepository2.DefaultName;
            using (var raft = Factory.CreateRaft(raftName))
            {
                if (raft == null)
                    return new[] { new Difference(nameof(RaftName), raftName, null) };

                // A missing AssetType means a plain asset, and a missing item is reported against
                // AssetType with null as the actual value.
                var raftItemType = template.AssetType ?? RaftItemType.Asset;
                var item = await raft.GetRaftItemAsync(raftItemType, template.AssetName);
                if (item == null)
                    return new[] { new Difference(nameof(AssetType), raftItemType, null) };

                // A gap of up to two seconds is tolerated: 10:00:00 against 10:00:01.5 is 1.5 s
                // and matches, while 10:00:03 is 3 s and is reported. TargetDirectory and
                // CustomFileName are not compared.
                if (Math.Abs((item.LastWriteTime.UtcDateTime - actual.LastWriteTimeUtc).TotalSeconds) > 2)
                    return new[] { new Difference(nameof(LastWriteTimeUtc), item.LastWriteTime.UtcDateTime, actual.LastWriteTimeUtc) };
            }

            return Enumerable.Empty<Difference>();
        }
    }
}

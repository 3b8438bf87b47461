using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Privobex.Data;
using static Privobex.Otter.Data.DB;
using static Privobex.Otter.Data.TableTypes;

namespace Privobex.Extensibility.Configurations
{
    /// <summary>
    /// Tracks reported state for multiple configuration types and keys.
    /// </summary>
    public sealed class ServerConfigurationCollector
    {
        private readonly Dictionary<FullConfigKey, FullConfigValue> config = new Dictionary<FullConfigKey, FullConfigValue>();
        /// <summary>
        /// Stays null when no role IDs were given, which StoreAsync passes on as a null filter.
        /// </summary>
        private readonly HashSet<int> limitCollectionToRoleIds;

        /// <summary>
        /// Initializes a new <see cref="ServerConfigurationCollector"/> instance.
        /// </summary>
        /// <param name="limitCollectionToRoleIds">Optional IDs of server roles to limit the collection to.</param>
        public ServerConfigurationCollector(IEnumerable<int> limitCollectionToRoleIds)
        {
            if (limitCollectionToRoleIds != null)
                this.limitCollectionToRoleIds = new HashSet<int>(limitCollectionToRoleIds);
        }

        /// <summary>
        /// Stores a configuration value.
        /// </summary>
        /// <param name="typeName">The name of the Configurer that defines the configuration, as specified by its ConfigurerName attribute.</param>
        /// <param name="key">The configuration key.</param>
        /// <param name="value">The configuration value.</param>
        /// <param name="serverRoleId">The server role ID to report this value for.</param>
        public void SetValue(string typeName, string key, string value, int serverRoleId)
        {
            // Lock on the dictionary so concurrent calls from one collection run do not corrupt
            // it.
            lock (this.config)
            {
                var fullKey = new FullConfigKey(typeName, key);
                // Keys compare case-insensitively, so "File::A" and "file::a" share one entry and
                // the later value wins.
                if (!this.config.TryGetValue(fullKey, out var val))
                {
                    val = new FullConfigValue(value, serverRoleId);
                    this.config.Add(fullKey, val);
                }

                // Storing a value always clears drift, so a status must be set after its value for
                // drift to stick.
                val.Value = value;
                val.ServerRoleId = serverRoleId;
                val.Drifted = false;
            }
        }
        /// <summary>
        /// Sets the status of a configuration.
        /// </summary>
        /// <param name="typeName">The name of the Configurer that defines the configuration, as specified by its ConfigurerName attribute.</param>
        /// <param name="key">The configuration key.</param>
        /// <param name="drifted">Whether the configuration is drifted.</param>
        public void SetStatus(string typeName, string key, bool drifted)
        {
            // A status for a key with no stored value is ignored rather than creating an entry.
            lock (this.config)
            {
                if (this.config.TryGetValue(new FullConfigKey(typeName, key), out var val))
                    val.Drifted = drifted;
            }
        }
        /// <summary>
        /// Writes the state of this instance to the database.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="serverId">The ID of the server.</param>
        /// <param name="executionId">The execution ID that the configuration was reported for.</param>
        /// <returns>Task representing the operation.</returns>
        public Task StoreAsync(Context db, int serverId, int executionId)
        {
            // Role IDs are sent as a comma-separated list, e.g. {3, 7} becomes "3,7", or null for
            // no limit.
            return db.Servers_RecordConfigurationAsync(
                serverId,
                executionId,
                this.limitCollectionToRoleIds != null ? string.Join(",", this.limitCollectionToRoleIds) : null,
                this.GetEntries()
            );
        }

        /// <summary>
        /// Column layout of the table-valued rows; names, types and lengths must match the database
        /// table type.
        /// </summary>
        private static readonly Microsoft.SqlServer.Server.SqlMetaData[] metadata = new Microsoft.SqlServer.Server.SqlMetaData[]
        {
            new Microsoft.SqlServer.Server.SqlMetaData("ServerConfigurationType_Name", System.Data.SqlDbType.NVarChar, 50),
            new Microsoft.SqlServer.Server.SqlMetaData("ServerConfigurationKey_Name", System.Data.SqlDbType.NVarChar, 255),
            new Microsoft.SqlServer.Server.SqlMetaData("DriftDetected_Indicator", System.Data.SqlDbType.Char, 1),
            new Microsoft.SqlServer.Server.SqlMetaData("CollectedFor_ServerRole_Id", System.Data.SqlDbType.Int),
            new Microsoft.SqlServer.Server.SqlMetaData("ServerConfiguration_Configuration", System.Data.SqlDbType.Xml),
        };
        /// <summary>
        /// Yields lazily over the dictionary outside the lock, so it must not run while values are
        /// still being set.
        /// </summary>
        private IEnumerable<ServerConfigurationEntry> GetEntries()
        {
            foreach (var p in this.config)
            {
                yield return new ServerConfigurationEntry
                {
                    ServerConfigurationType_Name = p.Key.TypeName,
                    ServerConfigurationKey_Name = p.Key.KeyName,
                    DriftDetected_Indicator = (string)(YNIndicator)p.Value.Drifted,
                    CollectedFor_ServerRole_Id = p.Value.ServerRoleId,
                    ServerConfiguration_Configuration = p.Value.Value
                };
            }
        }

        /// <summary>
        /// Case-insensitive composite key of configurer type name and configuration key.
        /// </summary>
        private readonly struct FullConfigKey : IEquatable<FullConfigKey>
        {
            public FullConfigKey(string typeName, string keyName)
            {
                this.TypeName = typeName;
                this.KeyName = keyName;
            }

            public string TypeName { get; }
            public string KeyName { get; }

            public bool Equals(FullConfigKey other)
            {
                return string.Equals(this.TypeName, other.TypeName, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(this.KeyName, other.KeyName, StringComparison.OrdinalIgnoreCase);
            }
            public override bool Equals(object obj) => obj is FullConfigKey key && this.Equals(key);
            public override int GetHashCode()
            {
                // Null names hash as empty strings; XOR of both parts means swapped type and key
                // hash the same, which only affects distribution.
                return StringComparer.OrdinalIgnoreCase.GetHashCode(this.TypeName ?? string.Empty)
                    ^ StringComparer.OrdinalIgnoreCase.GetHashCode(this.KeyName ?? string.Empty);
            }
        }

        /// <summary>
        /// Mutable so repeated SetValue and SetStatus calls update the entry in place.
        /// </summary>
        private sealed class FullConfigValue
        {
            public FullConfigValue(string value, int serverRoleId)
            {
                this.Value = value;
                this.ServerRoleId = serverRoleId;
            }

            public string Value { get; set; }
            public bool Drifted { get; set; }
            public int ServerRoleId { get; set; }
        }
    }
}

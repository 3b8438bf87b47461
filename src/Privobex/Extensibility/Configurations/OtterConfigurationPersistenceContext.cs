using Privobex.Data;
using Inedo.Diagnostics;
using Privobex.Extensibility.Configurations;
using System.Threading.Tasks;

namespace Privobex.Extensibility.Configurations
{
    /// <summary>
    /// Defines the interface to configuration persistence, which enables the saving of non-static configuration information
    /// that is obtained during collection.
    /// </summary>
    public sealed class OtterConfigurationPersistenceContext : ConfigurationPersistenceContext
    {
        private readonly ServerConfigurationCollector collector;

        /// <summary>
        /// Initializes a new instance of the <see cref="OtterConfigurationPersistenceContext"/> class.
        /// </summary>
        /// <param name="collector">The collector for this persistence context.</param>
        /// <param name="serverId">The server to enforce.</param>
        /// <param name="executionId">The execution ID.</param>
        /// <param name="serverRoleId">The ID of the server role that this configuration is applicable to.</param>
        /// <param name="logger">A logger instance.</param>
        public OtterConfigurationPersistenceContext(ServerConfigurationCollector collector, int serverId, int executionId, int serverRoleId, ILogSink logger)
            : base(serverId, executionId, serverRoleId, logger)
        {
            this.collector = collector;
        }

        /// <summary>
        /// Sets the status of a configuration.
        /// </summary>
        /// <param name="typeName">The name of the Configurer that defines the configuration, as specified by its ConfigurerName attribute.</param>
        /// <param name="key">The configuration key.</param>
        /// <param name="status">The status to set. Other statuses beyond <see cref="ConfigurationStatus.Current"/> and <see cref="ConfigurationStatus.Drift"/> are not supported.</param>
        public override Task SetConfigurationStatusAsync(string typeName, string key, ConfigurationStatus status)
        {
            // Only Drift and Current map to a flag; any other status is logged and ignored,
            // leaving the collector unchanged.
            bool drifted;
            if (status == ConfigurationStatus.Drift)
            {
                drifted = true;
            }
            else if (status == ConfigurationStatus.Current)
            {
                drifted = false;
            }
            else
            {
                this.Logger.LogWarning($"Cannot set configuration \"{typeName}::{key}\" to with a status of \"{status}\"; only Current and Drift are supported.");
                return PrivobexLib.NullTask;
            }

            // Has no effect unless a value was stored first for the same type and key, since the
            // collector only updates existing entries.
            this.collector.SetStatus(typeName, key, drifted);

            return PrivobexLib.NullTask;
        }
        /// <summary>
        /// Stores a configuration value.
        /// </summary>
        /// <param name="typeName">The name of the Configurer that defines the configuration, as specified by its ConfigurerName attribute.</param>
        /// <param name="key">The configuration key.</param>
        /// <param name="value">The configuration value.</param>
        public override Task StoreConfigurationValueAsync(string typeName, string key, string value)
        {
            // Values are recorded per server role; with no role in context the value is dropped
            // and a warning logged.
            if (this.ServerRoleId != null)
            {
                this.collector.SetValue(typeName, key, value, this.ServerRoleId.Value);
            }
            else
            {
                this.Logger.LogWarning($"Cannot store configuration \"{typeName}::{key}\" because no server role is in context.");
            }

            return PrivobexLib.NullTask;
        }
    }
}

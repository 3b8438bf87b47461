using System.Linq;
using Inedo.Diagnostics;
using Inedo.Serialization;
using Privobex.Otter;
using Privobex.Otter.ClusterManagement;
using Privobex.Otter.Data;
using Privobex.Otter.Diagnostics;
using Privobex.Otter.Messaging;
using Xunit;

namespace Privobex.Tests.Otter
{
    /// <summary>
    /// The base of Otter through the database: settings, the log sink, the service-message key and
    /// cluster node registration.
    /// </summary>
    [Collection(OtterDatabaseCollection.Name)]
    public class OtterCoreTests
    {
        /// <summary>
        /// Settings are stored under the group name plus the property name, as text, and are read
        /// through a cache.
        /// </summary>
        [Fact]
        public void OtterConfig_StoresUnderScopedKey_AndReadsBadOrMissingValuesAsDefault()
        {
            // Each setter writes straight to the database, which the first assertion reads back.
            OtterConfig.Agents.ListenerPort = 5555;
            OtterConfig.Agents.ListenerEnabled = true;
            Assert.Equal("5555", DB.Configuration_GetValue("Agents.ListenerPort").Value_Text);
            Assert.Equal(5555, OtterConfig.Agents.ListenerPort);
            Assert.True(OtterConfig.Agents.ListenerEnabled);

            // Written behind the cache: seen only after invalidation; Y/N reads as a boolean,
            // text that is not a number falls back to the default.
            DB.Configuration_SetValue("Agents.ListenerPort", "not a number");
            DB.Configuration_SetValue("Agents.ListenerEnabled", "N");
            // The cache still holds the earlier value, so the direct database write is not seen
            // yet.
            Assert.Equal(5555, OtterConfig.Agents.ListenerPort);
            OtterConfig.InvalidateCache();
            // The unparsable text gives the property's default, not an exception.
            Assert.Equal(46336, OtterConfig.Agents.ListenerPort);
            Assert.False(OtterConfig.Agents.ListenerEnabled);
        }

        [Fact]
        public void DatabaseMessenger_StoresMessagesAtOrAboveItsLevel()
        {
            // Information is below Warning and is dropped. Error is at or above it and is stored.
            IMessenger messenger = new DatabaseMessenger(MessageLevel.Warning);
            // A fresh category keeps other tests' messages in the shared database out of the
            // query.
            var category = "test-" + System.Guid.NewGuid().ToString("N");
            messenger.Message(new LogMessage(MessageLevel.Information, "dropped", category));
            messenger.Message(new LogMessage(MessageLevel.Error, "kept", category, "the details", new LogContext { ServerId = null, ShowHeaderNotification = true }));

            var stored = DB.LogMessages_GetMessages(10, null, category).Single();
            Assert.Equal("kept", stored.Message_Text);
            Assert.Equal((int)MessageLevel.Error, stored.Message_Level);
            Assert.Equal("the details", PrivobexLib.UTF8Encoding.GetString(stored.Details_Bytes));
            Assert.True((bool)stored.ShowNotification_Indicator);
        }

        [Fact]
        public void MessengerConfig_GetKey_KeepsTheFirstStoredKey()
        {
            // The first call may create and store a key. Every later call must return that same
            // stored key.
            var first = MessengerConfig.GetKey().ToString();
            Assert.Equal(first, MessengerConfig.GetKey().ToString());
            Assert.Equal(first, DB.Configuration_GetValue("Service.MessengerEncryptionKey").Value_Text);
        }

        [Fact]
        public async System.Threading.Tasks.Task ClusterNode_RegistersItsConfiguration_AndItsKeysCheckOut()
        {
            // This sets Current, which the stored configuration is compared with below.
            ClusterNodeConfiguration.InitializeCurrent();
            var id = await ClusterNodeConfiguration.GetOrUpdateId("S");
            Assert.NotNull(id);
            // A second call with the same name returns the existing id and does not register a new
            // node.
            Assert.Equal(id, await ClusterNodeConfiguration.GetOrUpdateId("S"));

            var node = DB.ClusterNodes_GetNodes().Single(n => n.ClusterNode_Id == id);
            var stored = (ClusterNodeConfiguration)Persistence.DeserializeFromPersistedObjectXml(node.Node_Configuration);
            Assert.Equal(ClusterNodeConfiguration.Current.DnsHostName, stored.DnsHostName);
            Assert.True(stored.AesEncryptedValid);
        }

        private sealed class LogContext : IOtterLogContext
        {
            public bool ShowHeaderNotification { get; set; }
            public int? ServerId { get; set; }
            public int? ServerRoleId { get; set; }
            public int? EnvironmentId { get; set; }
            public int? JobId { get; set; }
        }
    }
}

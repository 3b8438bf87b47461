using Inedo.Serialization;
using Privobex.Otter.ApiKeys;
using Xunit;

namespace Privobex.Tests.OtterSecurity
{
    public sealed class ApiKeyTests
    {
        [Fact]
        public void StoredKeyGrantsOnlyItsFlags()
        {
            // The key is written as one ApiKey type and read back as the handler's ApiKey. Flags
            // that were never set come back false.
            var xml = Persistence.SerializeToPersistedObjectXml(new ApiKey { CanViewInfrastructure = true, AllowVariablesManagementApi = true });
            var key = Persistence.DeserializeFromPersistedObjectXml<Privobex.Web.Handlers.ApiKey>(xml, true);

            Assert.True(key.CanViewInfrastructure());
            Assert.True(key.AllowVariablesManagementApi());
            Assert.False(key.CanUpdateInfrastructure());
            Assert.False(key.CanTriggerJobs());
            // The checks also work on a null key and return false.
            Assert.False(((Privobex.Web.Handlers.ApiKey)null).CanViewInfrastructure());
        }
    }
}

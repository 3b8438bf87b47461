using System;
using System.Net;
using System.Threading.Tasks;
using Inedo.Licensing;
using Privobex.Otter;
using Privobex.Otter.Licensing;
using Privobex.Tests.Otter;
using Xunit;

namespace Privobex.Tests.OtterSecurity
{
    [Collection(OtterDatabaseCollection.Name)]
    public sealed class LicensingTests : IDisposable
    {
        /// <summary>
        /// OtterConfig is shared by every test in the collection. Each test restores an empty key
        /// and unset service URLs, then invalidates the cache, so the next test doesn't read this
        /// one's licensing.
        /// </summary>
        public void Dispose()
        {
            OtterConfig.Licensing.Key = "";
            OtterConfig.ServiceUrls.LicenseActivation = null;
            OtterConfig.ServiceUrls.LicenseRequest = null;
            OtterConfig.InvalidateCache();
        }

        [Fact]
        public void NoKeyLeavesTheProductUnlicensed()
        {
            // A config change is only seen after InvalidateCache.
            OtterConfig.Licensing.Key = "";
            OtterConfig.InvalidateCache();

            Assert.False(LicensingInformation.Current.IsValid);
            Assert.Null(LicensingInformation.Current.LicenseKey);
            Assert.True(LicensingInformation.IsFreeEditionOrInvalid);
            Assert.Empty(LicensingInformation.EnumerateLicensableProperties());
        }

        [Fact]
        public async Task BadKeyIsRefusedAndTheLicenceServersRefuse()
        {
            OtterConfig.Licensing.Key = "XXXX-BAD-KEY";
            OtterConfig.InvalidateCache();

            Assert.False(LicensingInformation.Current.IsValid);
            Assert.True(LicensingInformation.IsFreeEditionOrInvalid);
            // An activation code can't be set while the key is invalid.
            Assert.Throws<InvalidOperationException>(() => LicensingInformation.SetActivationCode("ABCD"));

            using (var server = new LicenseServiceStandIn())
            {
                OtterConfig.ServiceUrls.LicenseActivation = server.Url + "activate";
                OtterConfig.ServiceUrls.LicenseRequest = server.Url + "request-keys";
                OtterConfig.InvalidateCache();

                // Both service calls go to the local server, which refuses them; the refusal
                // surfaces as WebException, and the licence stays invalid.
                await Assert.ThrowsAsync<WebException>(() => LicensingInformation.GetActivationCodeAsync());
                await Assert.ThrowsAsync<WebException>(() => LicensingInformation.RequestTrialKeyAsync("ann@corp.test", "Ann", OtterLicenseType.Free));
            }
            Assert.False(LicensingInformation.Current.IsValid);
        }
    }
}

/*
 * Reads the license key and activation code from OtterConfig, validates them through
 * LicenseValidator, and caches valid results in the ASP.NET cache for 30 minutes. Compliance is
 * checked by comparing the server count against the license maximum, and a passing result is also
 * cached for 30 minutes. Activation posts the key and this machine's UID to a configured service,
 * validates the returned code, stores it and clears both cache entries. Outside an HTTP request
 * nothing is cached and the compliance check is skipped.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Xml.Linq;
using System.Threading.Tasks;
using Privobex.Data;
using Inedo.Licensing;
using Privobex.Otter.Data;

namespace Privobex.Otter.Licensing
{
    /// <summary>
    /// Exposes license information data, as well as methods
    /// for validating it and activating it.
    /// </summary>
    public sealed class LicensingInformation
    {
        /// <summary>
        /// InvalidateCache removes both keys together, so a changed key or activation code is seen
        /// on the next read.
        /// </summary>
        private const string LicenseDetailsCacheKey = "OtterLicenseKeyInfo";
        private const string LicenseComplianceResultCacheKey = "OtterLicenseKeyCompliant";

        private static readonly object autoActivationLock = new object();
        /// <summary>
        /// The flag is set under the lock before any awaited work, so a failed auto-activation is
        /// not retried in the same process.
        /// </summary>
        private static bool autoActivateAttempted;

        private LicensingInformation()
        {
        }

        /// <summary>
        /// Current license information.
        /// </summary>
        public static LicenseDetails<OtterLicenseKey> Current
        {
            get { return GetOrLoadLicenseInfoFromCache(); }
        }

        /// <summary>
        /// Returns whether the current edition of Otter is a free edition, or the license information is invalid.
        /// Free editions have limited functionality.
        /// </summary>
        public static bool IsFreeEditionOrInvalid
        {
            get
            {
                try
                {
                    var lic = Current.LicenseKey;
                    return lic == null || lic.LicenseType == OtterLicenseType.Free;
                }
                catch
                {
                    // license is invalid
                    return false;
                }
            }
        }

        /// <summary>
        /// Lists properties that are determined by the license information.
        /// </summary>
        public static IEnumerable<LicensableProperty> EnumerateLicensableProperties()
        {
            var info = GetOrLoadLicenseInfoFromCache();
            // With no license key there are no properties, so ValidateCompliance finds nothing
            // non-compliant.
            if (info.LicenseKey == null)
                yield break;

            // Free licenses get no server-limit row. Other licenses compare the total from
            // Servers_GetServersSlim(null) against MaxServers.
            if (info.LicenseKey.LicenseType != OtterLicenseType.Free)
                yield return new LicensableProperty("servers", DB.Servers_GetServersSlim(null).Count, info.LicenseKey.MaxServers);
        }
        /// <summary>
        /// Throws a LicensingException if the license is invalid or non-compliant.
        /// </summary>
        public static void ValidateCompliance()
        {
            if (HttpContext.Current == null)
                // windows service is excempt from license check
                return;

            // The marker means a check passed within the last 30 minutes. Only success is cached,
            // so a failing check repeats on every call.
            if (HttpContext.Current.Cache[LicenseComplianceResultCacheKey] != null)
                return;

            var nonCompliantProperty = EnumerateLicensableProperties().FirstOrDefault(p => !p.Compliant);
            if (nonCompliantProperty != null)
                throw new LicensingException("License key property is invalid: " + nonCompliantProperty.Name);

            HttpContext.Current.Cache.Add(
                LicenseComplianceResultCacheKey,
                new object(),
                null,
                DateTime.UtcNow.AddMinutes(30),
                System.Web.Caching.Cache.NoSlidingExpiration,
                CacheItemPriority.Normal,
                null
            );
        }
        /// <summary>
        /// Attempts to auto-activate the license, only once per process.
        /// </summary>
        public static async Task AutoActivateOnceAsync()
        {
            lock (autoActivationLock)
            {
                if (autoActivateAttempted)
                    return;

                autoActivateAttempted = true;
            }

            // The fetched code goes through the same validation and storage as a manually entered
            // code. The configuration and license caches are then cleared so the next read reloads
            // them.
            SetActivationCode(await GetActivationCodeAsync());

            OtterConfig.InvalidateCache();
            InvalidateCache();
        }
        /// <summary>
        /// Sets the activation code for the specified key.
        /// </summary>
        public static void SetActivationCode(string code)
        {
            if (string.IsNullOrEmpty(code))
                throw new InvalidOperationException("Activation not specified, and therefore cannot be set.");

            // Surrounding whitespace is trimmed before validation. An invalid code throws and
            // leaves the stored code unchanged.
            code = code.Trim();

            if (!LicenseValidator.ValidateActivationCode(code, OtterConfig.Licensing.Key))
                throw new InvalidOperationException("Activation code is not valid, and therefore cannot be set.");

            OtterConfig.Licensing.ActivationCode = code;
            InvalidateCache();
        }
        /// <summary>
        /// Calls the Otter activation service, generates an activation code and returns it.
        /// </summary>
        public static async Task<string> GetActivationCodeAsync()
        {
            if (string.IsNullOrEmpty(OtterConfig.ServiceUrls.LicenseActivation))
                return null;

            var machineUID = LicenseValidator.MachineUID;
            var code = await ActivationClient.GetCodeAsync(machineUID);
            // The code is checked against both the key and this machine's UID, so a code issued
            // for another machine is rejected.
            if (!LicenseValidator.ValidateActivationCode(code, OtterConfig.Licensing.Key, machineUID))
                throw new InvalidOperationException("The server returned an invalid activation code.");

            return code;
        }

        public static async Task<string> RequestTrialKeyAsync(string email, string fullName, OtterLicenseType edition)
        {
            if (string.IsNullOrEmpty(OtterConfig.ServiceUrls.LicenseRequest))
                return null;

            // Null is returned only when no request URL is configured; a service reply without a
            // key throws.
            var key = await ActivationClient.RequestKeyAsync(email, fullName, edition).ConfigureAwait(false);
            if (key != null)
                return key;
            else
                throw new InvalidOperationException("The server returned an invalid trial key.");
        }

        public static void InvalidateCache()
        {
            var context = HttpContext.Current;
            if (context != null)
            {
                context.Cache.Remove(LicenseDetailsCacheKey);
                context.Cache.Remove(LicenseComplianceResultCacheKey);
            }
        }

        private static LicenseDetails<OtterLicenseKey> GetOrLoadLicenseInfoFromCache()
        {
            var context = HttpContext.Current;
            if (context == null)
                return GetLicenseInfo();

            var licenseInfo = context.Cache[LicenseDetailsCacheKey] as LicenseDetails<OtterLicenseKey>;
            if (licenseInfo != null)
                return licenseInfo;

            licenseInfo = GetLicenseInfo();

            // Only valid details are cached, so invalid ones are reloaded from configuration on
            // every call.
            if (licenseInfo.IsValid)
            {
                context.Cache.Add(
                    LicenseDetailsCacheKey,
                    licenseInfo,
                    null,
                    DateTime.UtcNow.AddMinutes(30),
                    System.Web.Caching.Cache.NoSlidingExpiration,
                    CacheItemPriority.Normal,
                    null
                );
            }

            return licenseInfo;
        }

        private static LicenseDetails<OtterLicenseKey> GetLicenseInfo()
        {
            return LicenseValidator.GetOtterKeyStatus(OtterConfig.Licensing.Key, OtterConfig.Licensing.ActivationCode);
        }

        private static class ActivationClient
        {
            public static async Task<string> GetCodeAsync(string machineUID)
            {
                byte[] result;

                using (var client = new ActivationWebClient())
                {
                    // Sends licenseKey and machineUID as form values; the whole response body,
                    // decoded as UTF-8, is taken as the code.
                    result =
                        await client.UploadValuesTaskAsync(
                            OtterConfig.ServiceUrls.LicenseActivation,
                            new NameValueCollection
                            {
                                { "licenseKey", OtterConfig.Licensing.Key },
                                { "machineUID", machineUID }
                            }
                        );
                }

                return Encoding.UTF8.GetString(result);
            }

            public static async Task<string> RequestKeyAsync(string email, string fullName, OtterLicenseType edition)
            {
                // The same product code is sent in the request and used to pick the key out of the
                // response.
                var productCode = "OT";

                byte[] result;
                using (var client = new ActivationWebClient())
                {
                    result =
                        await client.UploadValuesTaskAsync(
                            OtterConfig.ServiceUrls.LicenseRequest,
                            new NameValueCollection
                            {
                                { "email", email },
                                { "fullName", fullName },
                                { "edition", (edition == OtterLicenseType.Free) ? "Free" : "Trial" },
                                { "productCodesCsv", productCode }
                            }
                        ).ConfigureAwait(false);
                }

                var webResult = XDocument.Parse(Encoding.UTF8.GetString(result));
                // Key elements are indexed by their productCode attribute, ignoring case;
                // ToDictionary throws if two elements share a product code.
                var resultKeys = webResult.Descendants("key").ToDictionary(k => (string)k.Attribute("productCode"), k => (string)k, StringComparer.OrdinalIgnoreCase);

                if (resultKeys.TryGetValue(productCode, out string key))
                    return key;

                return null;
            }

            private sealed class ActivationWebClient : WebClient
            {
                protected override WebRequest GetWebRequest(Uri address)
                {
                    var request = base.GetWebRequest(address);
                    // Every request made through this client gets a 30-second timeout, given in
                    // milliseconds.
                    request.Timeout = 30000;
                    return request;
                }
            }
        }
    }
}

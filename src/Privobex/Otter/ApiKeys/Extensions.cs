/*
 * Lets code that holds any web handler API key ask for the Otter permissions without casting. Each
 * method views the key as the Otter key type and reads the flag of the same name.
 */
using Privobex.Web.Handlers;

namespace Privobex.Otter.ApiKeys
{
    public static class Extensions
    {
        /// <summary>
        /// A null key, or a key of any other type, yields false instead of throwing, so the
        /// permission is denied.
        /// </summary>
        public static bool CanViewInfrastructure(this Privobex.Web.Handlers.ApiKey key) => (key as ApiKeys.ApiKey)?.CanViewInfrastructure ?? false;
        public static bool CanUpdateInfrastructure(this Privobex.Web.Handlers.ApiKey key) => (key as ApiKeys.ApiKey)?.CanUpdateInfrastructure ?? false;
        public static bool CanTriggerJobs(this Privobex.Web.Handlers.ApiKey key) => (key as ApiKeys.ApiKey)?.CanTriggerJobs ?? false;
        public static bool CanViewJobStatuses(this Privobex.Web.Handlers.ApiKey key) => (key as ApiKeys.ApiKey)?.CanViewJobStatuses ?? false;
        public static bool AllowVariablesManagementApi(this Privobex.Web.Handlers.ApiKey key) => (key as ApiKeys.ApiKey)?.AllowVariablesManagementApi ?? false;
        public static bool AllowConfigurationManagementApi(this Privobex.Web.Handlers.ApiKey key) => (key as ApiKeys.ApiKey)?.AllowConfigurationManagementApi ?? false;
        public static bool AllowPackageContainerUsageApi(this Privobex.Web.Handlers.ApiKey key) => (key as ApiKeys.ApiKey)?.AllowPackageContainerUsageApi ?? false;
    }
}

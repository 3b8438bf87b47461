/*
 * Extends the web handler API key with seven persisted boolean permissions: viewing and updating
 * infrastructure, triggering jobs, viewing job statuses, and three API families. Each flag is
 * false until it is set.
 */
using Inedo.Serialization;
using Privobex.Web.Handlers;

namespace Privobex.Otter.ApiKeys
{
    [SlimSerializable]
    public sealed class ApiKey : Privobex.Web.Handlers.ApiKey
    {
        [Persistent]
        public bool CanViewInfrastructure { get; set; }

        [Persistent]
        public bool CanUpdateInfrastructure { get; set; }

        [Persistent]
        public bool CanTriggerJobs { get; set; }

        [Persistent]
        public bool CanViewJobStatuses { get; set; }
        [Persistent]
        public bool AllowVariablesManagementApi { get; set; }

        [Persistent]
        public bool AllowConfigurationManagementApi { get; set; }

        [Persistent]
        public bool AllowPackageContainerUsageApi { get; set; }
    }
}

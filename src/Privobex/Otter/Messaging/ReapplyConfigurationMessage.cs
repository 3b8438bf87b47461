using Inedo.ServiceMessaging;
using Inedo.Serialization;

namespace Privobex.Otter.Messaging
{
    /// <summary>
    /// Reapplies internal configured settings in the service.
    /// </summary>
    public sealed class ReapplyConfigurationMessage : ServiceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReapplyConfigurationMessage"/> class.
        /// </summary>
        public ReapplyConfigurationMessage()
        {
        }
    }
}

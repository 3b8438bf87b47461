using Inedo.ServiceMessaging;
using Inedo.Serialization;

namespace Privobex.Otter.Messaging
{
    /// <summary>
    /// A heartbeat sent to the service.
    /// </summary>
    public sealed class HeartbeatMessage : ServiceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HeartbeatMessage"/> class.
        /// </summary>
        public HeartbeatMessage()
        {
        }
    }
}

using Inedo.ServiceMessaging;
using Inedo.Serialization;

namespace Privobex.Otter.Messaging
{
    /// <summary>
    /// Instructs the service to reload extensions.
    /// </summary>
    public sealed class ReloadExtensionsMessage : ServiceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReloadExtensionsMessage"/> class.
        /// </summary>
        public ReloadExtensionsMessage()
        {
        }
    }
}

using Inedo.ServiceMessaging;

namespace Privobex.Otter.Messaging
{
    /// <summary>
    /// Requests that the service enable logging.
    /// </summary>
    public sealed class EnableServiceLoggingMessage : ServiceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnableServiceLoggingMessage"/> class.
        /// </summary>
        public EnableServiceLoggingMessage()
        {
        }
    }
}

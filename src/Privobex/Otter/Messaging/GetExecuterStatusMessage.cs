using System;
using Inedo.ServiceMessaging;

namespace Privobex.Otter.Messaging
{
    /// <summary>
    /// Gets the status of Otter executers running on one more agents.
    /// </summary>
    [Serializable]
    public sealed class GetExecuterStatusMessage : ServiceMessage
    {
        /// <summary>
        /// Carries no fields; the message type alone is the request.
        /// </summary>
        public GetExecuterStatusMessage()
        {
        }
    }
}

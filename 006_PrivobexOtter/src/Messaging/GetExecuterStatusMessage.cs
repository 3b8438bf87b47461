using System;
using Inedo.Messaging;

namespace Privobex.Otter.Messaging
{
    /// <summary>
    /// Gets the status of Otter executers running on one more agents.
    /// </summary>
    [Serializable]
    public sealed class GetExecuterStatusMessage : ServiceMessageBase
    {
        /// <summary>
        /// Carries no fields; the message type alone is the request.
        /// </summary>
        public GetExecuterStatusMessage()
        {
        }
    }
}

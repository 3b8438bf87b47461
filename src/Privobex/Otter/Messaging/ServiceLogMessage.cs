/*
 * Service message that carries one log entry's level and text, the two serialized fields.
 */
using Inedo.Diagnostics;
using Inedo.ServiceMessaging;
using Inedo.Serialization;

namespace Privobex.Otter.Messaging
{
    public sealed class ServiceLogMessage : ServiceMessage
    {
        public ServiceLogMessage()
        {
        }
        public ServiceLogMessage(MessageLevel level, string message)
        {
            // Level and Message are plain settable properties, so either constructor can populate
            // the message.
            this.Level = level;
            this.Message = message;
        }

        [SlimSerializable]
        public MessageLevel Level { get; set; }
        [SlimSerializable]
        public string Message { get; set; }
    }
}

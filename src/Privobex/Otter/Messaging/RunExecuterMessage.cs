using Inedo.ServiceMessaging;
using Inedo.Serialization;

namespace Privobex.Otter.Messaging
{
    /// <summary>
    /// Instructs the Service to run an executer.
    /// </summary>
    public sealed class RunExecuterMessage : ServiceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RunExecuterMessage"/> class.
        /// </summary>
        public RunExecuterMessage()
        {
        }
        /// <summary>
        /// Initializes a new <see cref="RunExecuterMessage"/> instance.
        /// </summary>
        /// <param name="name">The name of the executer to run.</param>
        public RunExecuterMessage(string name)
        {
            // The parameterless constructor is kept for deserialization; this one names the
            // executer to run.
            this.Name = name;
        }

        /// <summary>
        /// The name of the executer to run.
        /// </summary>
        [SlimSerializable]
        public string Name { get; set; }
    }
}

using Inedo.ServiceMessaging;
using Inedo.Serialization;

namespace Privobex.Otter.Messaging
{
    /// <summary>
    /// Requests the cancellation of an execution.
    /// </summary>
    public sealed class CancelExecutionMessage : ServiceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CancelExecutionMessage"/> class.
        /// </summary>
        public CancelExecutionMessage()
        {
        }
        /// <summary>
        /// Initializes a new <see cref="CancelExecutionMessage"/> instance.
        /// </summary>
        /// <param name="executionId">The ID of the execution to cancel.</param>
        public CancelExecutionMessage(int executionId)
        {
            // The parameterless constructor is kept for deserialization; this one sets the target
            // execution.
            this.ExecutionId = executionId;
        }

        /// <summary>
        /// The temporary execution ID of plans being run by the service.
        /// </summary>
        [SlimSerializable]
        public int ExecutionId { get; set; }
    }
}

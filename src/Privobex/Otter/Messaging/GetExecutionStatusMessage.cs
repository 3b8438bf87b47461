using System.Xml.Serialization;
using Inedo.ServiceMessaging;
using Inedo.Serialization;

namespace Privobex.Otter.Messaging
{
    /// <summary>
    /// Gets the execution status of the requested execution id.
    /// </summary>
    public sealed class GetExecutionStatusMessage : ServiceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetExecutionStatusMessage"/> class.
        /// </summary>
        public GetExecutionStatusMessage()
        {
        }
        /// <summary>
        /// Initializes a new <see cref="GetExecutionStatusMessage"/> instance.
        /// </summary>
        /// <param name="executionId">The ID of the execution.</param>
        public GetExecutionStatusMessage(int executionId)
        {
            // The ID must match an execution the service is currently running.
            this.ExecutionId = executionId;
        }

        /// <summary>
        /// The temporary execution ID of plans being run by the service.
        /// </summary>
        [SlimSerializable]
        public int ExecutionId { get; set; }
    }
}

using Inedo.ServiceMessaging;
using Inedo.Serialization;

namespace Privobex.Otter.Messaging
{
    /// <summary>
    /// Gets the status of the task runner.
    /// </summary>
    public sealed class GetTaskRunnerStatusMessage : ServiceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetTaskRunnerStatusMessage"/> class.
        /// </summary>
        public GetTaskRunnerStatusMessage()
        {
        }
    }
}

using System.Threading.Tasks;
using Inedo.Serialization;

namespace Privobex.Otter.GeneralExecutions
{
    /// <summary>
    /// Work started from the administration pages and run by the service, like a manual execution.
    /// </summary>
    [SlimSerializable]
    public abstract class GeneralExecution
    {
        /// <summary>
        /// Each concrete execution does its work here, using the supplied context.
        /// </summary>
        public abstract Task ExecuteAsync(IGeneralExecutionContext context);
    }
}

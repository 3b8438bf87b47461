using System.Threading.Tasks;
using Inedo.Serialization;

namespace Privobex.Otter.ManualExecutions
{
    [SlimSerializable]
    public abstract class ManualExecution
    {
        /// <summary>
        /// Each concrete execution does its work here, using the supplied context.
        /// </summary>
        public abstract Task ExecuteAsync(IManualExecutionContext context);
    }
}

/*
 * Holds a progress snapshot of a running execution: the status of its current operation and an
 * optional overall percentage. Both properties are marked for slim serialization and can be set
 * after construction.
 */
using Inedo.Serialization;
using Privobex.Extensibility.Operations;

namespace Privobex.Otter.Execution
{
    [SlimSerializable]
    public sealed class ActiveExecutionStatus
    {
        public ActiveExecutionStatus()
        {
        }

        /// <summary>
        /// Sets both values in one step; a null percentComplete means no overall percentage is
        /// known.
        /// </summary>
        public ActiveExecutionStatus(OperationStatus currentOperation, int? percentComplete)
        {
            this.CurrentOperation = currentOperation;
            this.OverallPercentComplete = percentComplete;
        }

        [SlimSerializable]
        public OperationStatus CurrentOperation { get; set; }
        [SlimSerializable]
        public int? OverallPercentComplete { get; set; }
    }
}

// Replaces the SDK's ExecutionFailureException(bool logged, string) overload: the failure has
// already been written to the execution log.
namespace Inedo.ExecutionEngine.Executer
{
    public partial class ExecutionFailureException
    {
        public ExecutionFailureException(bool logged, string message) : base(message) => this.Logged = logged;

        public bool Logged { get; }
    }
}

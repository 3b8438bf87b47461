// Replaces the SDK's raft repository base class (Privobex.Extensibility.RaftRepositories.RaftRepository2).
namespace Privobex.Extensibility.RaftRepositories
{
    /// <summary>
    /// A store of raft items (plans, scripts, templates ...). The id and name come from the raft's
    /// database row.
    /// </summary>
    public abstract partial class RaftRepository2
    {
        public const string DefaultName = "Default";

        public int RaftId { get; set; }
        public string RaftName { get; set; }
    }
}

namespace Privobex.Agents
{
    /// <summary>
    /// Client of the agent service (<see cref="AgentType.Privobex"/>); the file, job and process
    /// members are in the other parts of this class.
    /// </summary>
    [Undisclosed]
    public partial class PrivobexAgentClient : PrivobexAgentClientBase
    {
        public PrivobexAgentClient(AgentEndpoint endpoint)
            : base(AgentType.Privobex, endpoint)
        {
        }
    }
}

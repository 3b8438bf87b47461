namespace Privobex.Agents
{
    /// <summary>
    /// Which agent a message is for: <see cref="Privobex"/> (also <see cref="None"/>) is the agent
    /// service itself; the others are agents hosted by it.
    /// </summary>
    public enum AgentType : byte
    {
        None = 0,
        Privobex = 0,
        Tcp = 1,
        Win = 2
    }
}

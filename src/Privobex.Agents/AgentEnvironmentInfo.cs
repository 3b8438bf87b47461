using System;

namespace Privobex.Agents
{
    /// <summary>
    /// The kind of operating system an agent runs on.
    /// </summary>
    public enum PrivobexAgentPlatform
    {
        Windows,
        Unix
    }

    /// <summary>
    /// What a client learns about the machine behind an agent.
    /// </summary>
    [Serializable]
    public sealed class AgentEnvironmentInfo
    {
        public AgentEnvironmentInfo(string tempDirectory, PrivobexAgentPlatform platform, string operatingSystem)
        {
            this.TempDirectory = tempDirectory;
            this.Platform = platform;
            this.OperatingSystem = operatingSystem;
        }

        public string TempDirectory { get; }
        public PrivobexAgentPlatform Platform { get; }
        public string OperatingSystem { get; }
    }
}

using System;
using Inedo.Serialization;

namespace Privobex.Otter.Extensions.RaftRepositories
{
    /// <summary>
    /// Pairs an environment name with a raft name; both values are persisted.
    /// </summary>
    public sealed class EnvironmentRaft
    {
        [Persistent]
        public string Environment { get; set; }
        [Persistent]
        public string Raft { get; set; }
    }
}

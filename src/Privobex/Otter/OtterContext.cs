/*
 * Carries the optional environment, server, server role and job ids that locate a piece of work,
 * and lazily resolves the environment's name from the database on first read. Equality and hashing
 * use only the four ids, so a cached name never makes two contexts differ.
 */
using Privobex.Extensibility.RaftRepositories;
using Privobex.Otter.Data;

namespace Privobex.Otter
{
    public sealed record OtterContext : IOtterContext
    {
        private string environmentName;
        private int? environmentId;

        public OtterContext() { }
        public OtterContext(int? environmentId = null, int? serverId = null, int? serverRoleId = null, int? jobId = null)
        {
            this.EnvironmentId = environmentId;
            this.ServerId = serverId;
            this.ServerRoleId = serverRoleId;
            this.JobId = jobId;
        }

        public int? EnvironmentId
        {
            get => this.environmentId;
            private set
            {
                if (this.environmentId != value)
                {
                    this.environmentId = value;
                    // Clearing the cached name when the id changes makes the next EnvironmentName
                    // read query again for the new environment.
                    this.environmentName = null;
                }
            }
        }
        public string EnvironmentName
        {
            // Queries only while an id is set and nothing is cached; a lookup that finds nothing
            // leaves the cache null, so it is retried on every read.
            get => this.EnvironmentId != null && this.environmentName == null ? this.environmentName = DB.Environments_GetEnvironment(this.EnvironmentId, null)?.Environment_Name : this.environmentName;
        }
        public int? ServerId { get; private set; }
        public int? ServerRoleId { get; private set; }
        public int? JobId { get; private set; }

        public bool Equals(OtterContext other) => other is not null && (this.EnvironmentId, this.ServerId, this.ServerRoleId, this.JobId) == (other.EnvironmentId, other.ServerId, other.ServerRoleId, other.JobId);
        public override int GetHashCode() => (this.EnvironmentId, this.ServerId, this.ServerRoleId, this.JobId).GetHashCode();
        
        /// <summary>
        /// Both interface members are always null for this context.
        /// </summary>
        int? IOtterContext.ExecutionId => null;
        RaftRepository2 IOtterContext.Raft => null;
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Privobex.Otter.Data.Tables;
using Newtonsoft.Json;

namespace Privobex.Otter.Infrastructure
{
    /// <summary>
    /// Server model adding the names of its environments and roles and whether it is active.
    /// Equality ignores the order of those names.
    /// </summary>
    public sealed class ServerJsonModel : InfrastructureModelBase, IEquatable<ServerJsonModel>
    {
        public ServerJsonModel()
        {
        }
        public ServerJsonModel(Servers_Slim server, IEnumerable<Environments_Slim> environments, IEnumerable<ServerRoles_Slim> roles, IEnumerable<Data.Tables.Variables> variables)
            : base(server.Server_Name, variables)
        {
            this.Id = server.Server_Id;
            this.Active = server.Active_Indicator;
            this.Environments = environments.Select(e => e.Environment_Name).ToArray();
            this.Roles = roles.Select(r => r.ServerRole_Name).ToArray();
        }

        [JsonProperty("active")]
        public bool Active { get; set; } = true;
        [JsonProperty("environments", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string[] Environments { get; set; }
        [JsonProperty("roles", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string[] Roles { get; set; }
        /// <summary>Drift handling: Remediate, Report or None; null keeps the server's own.</summary>
        [JsonProperty("drift", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Drift { get; set; }
        /// <summary>The persisted agent XML; null keeps the server's agent.</summary>
        [JsonProperty("agentConfiguration", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string AgentConfiguration { get; set; }

        /// <summary>The routine configuration code for a drift name (E, C or N), or null.</summary>
        public static string GetDriftCode(string drift)
        {
            switch (drift?.ToLowerInvariant())
            {
                case null: return null;
                case "remediate": return "E";
                case "report": return "C";
                case "none": return "N";
                default: throw new InvalidOperationException("Unknown drift handling \"" + drift + "\"; use Remediate, Report or None.");
            }
        }
        public string GetAgentXml() => this.AgentConfiguration;

        public static bool Equals(ServerJsonModel server1, ServerJsonModel server2)
        {
            if (!InfrastructureModelBase.InternalEquals(server1, server2))
                return false;

            return server1.Active == server2.Active
                && SameNames(server1.Environments, server2.Environments)
                && SameNames(server1.Roles, server2.Roles);
        }
        public bool Equals(ServerJsonModel other) => ServerJsonModel.Equals(this, other);
        public override bool Equals(object obj) => this.Equals(obj as ServerJsonModel);
        public override int GetHashCode() => this.Name?.GetHashCode() ?? 0;

        public override void ValidateForImport()
        {
            base.ValidateForImport();

            // After validation the name lists are never null.
            this.Environments ??= new string[0];
            this.Roles ??= new string[0];
        }

        private static bool SameNames(string[] names1, string[] names2)
        {
            var set = new HashSet<string>(names1 ?? new string[0], StringComparer.OrdinalIgnoreCase);
            return set.SetEquals(names2 ?? new string[0]);
        }
    }
}

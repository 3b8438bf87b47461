/*
 * Holds a whole snapshot of servers, environments and roles as one JSON document. The snapshot is
 * built either from database rows through the second constructor, or by deserializing JSON through
 * the parameterless constructor and the public setters. Equality compares the three arrays as
 * unordered collections, so the same members in a different order are equal. ValidateForImport
 * replaces null arrays and checks names. It then checks the environment and role names each server
 * lists, and each environment's parent, against the names defined in this same document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Privobex.Otter.Data;
using static Privobex.Otter.Data.DB.Outputs;
using Privobex.Otter.Data.Tables;
using Newtonsoft.Json;

namespace Privobex.Otter.Infrastructure
{
    public sealed class AllInfrastructureJsonModel : IEquatable<AllInfrastructureJsonModel>
    {
        public AllInfrastructureJsonModel() { }
        public AllInfrastructureJsonModel(Infrastructure_GetInfrastructure infrastructure)
        {
            // Group joins (join ... into) keep every server even when it has no environment, role
            // or variable rows, giving it empty sequences instead. The link rows are then joined
            // to the slim rows to turn ids into records. A variable row goes only to the server
            // whose id its Server_Id carries.
            var servers = from s in infrastructure.Servers_Slim
                          join e in infrastructure.EnvironmentServers on s.Server_Id equals e.Server_Id into environmentServers
                          join r in infrastructure.ServerRoleServers_Slim on s.Server_Id equals r.Server_Id into serverRoles
                          join v in infrastructure.Variables on s.Server_Id equals v.Server_Id into variables
                          select new ServerJsonModel(
                                s,
                                from se in environmentServers
                                join e in infrastructure.Environments_Slim on se.Environment_Id equals e.Environment_Id
                                select e,
                                from sr in serverRoles
                                join r in infrastructure.ServerRoles_Slim on sr.ServerRole_Id equals r.ServerRole_Id
                                select r,
                                variables
                            );

            var environments = from e in infrastructure.Environments_Slim
                               join v in infrastructure.Variables on e.Environment_Id equals v.Environment_Id into variables
                               select new EnvironmentJsonModel(e, variables);

            // The extended dependency rows carry the depended-on role's name, which RoleJsonModel
            // keeps instead of an id.
            var roles = from r in infrastructure.ServerRoles_Slim
                        join d in infrastructure.ServerRoleDependencies_Extended on r.ServerRole_Id equals d.ServerRole_Id into dependencies
                        join v in infrastructure.Variables on r.ServerRole_Id equals v.ServerRole_Id into variables
                        select new RoleJsonModel(r, dependencies, variables);

            // ToArray runs each deferred query once, here.
            this.Servers = servers.ToArray();
            this.Environments = environments.ToArray();
            this.Roles = roles.ToArray();
        }

        [JsonProperty("servers")]
        public ServerJsonModel[] Servers { get; set; }
        [JsonProperty("environments")]
        public EnvironmentJsonModel[] Environments { get; set; }
        [JsonProperty("roles")]
        public RoleJsonModel[] Roles { get; set; }

        public static bool Equals(AllInfrastructureJsonModel model1, AllInfrastructureJsonModel model2)
        {
            if (ReferenceEquals(model1, model2))
                return true;

            if ((object)model1 == null || (object)model2 == null)
                return false;

            // A null array and an empty one count as the same, because AreEquivalent treats null
            // as length 0.
            return InfrastructureModelBase.AreEquivalent(model1.Servers, model2.Servers) &&
                InfrastructureModelBase.AreEquivalent(model1.Environments, model2.Environments) &&
                InfrastructureModelBase.AreEquivalent(model1.Roles, model2.Roles);
        }
        public bool Equals(AllInfrastructureJsonModel other)
        {
            return AllInfrastructureJsonModel.Equals(this, other);
        }
        public override bool Equals(object obj)
        {
            return this.Equals(obj as AllInfrastructureJsonModel);
        }
        public override int GetHashCode()
        {
            // Packs the three array lengths into one int: 3 servers, 2 environments and 5 roles
            // give (3<<20)|(2<<10)|5 = 3147781. Equal models always have equal lengths, so this
            // stays consistent with Equals.
            return ((this.Servers?.Length ?? 0) << 20) | ((this.Environments?.Length ?? 0) << 10) | (this.Roles?.Length ?? 0);
        }
        public override string ToString()
        {
            using (var writer = new StringWriter())
            {
                this.Write(writer, true);
                writer.Flush();

                return writer.ToString();
            }
        }

        public void Write(JsonTextWriter writer)
        {
            // With a default serializer, the JsonProperty attributes on the models decide the JSON
            // names and which null values are left out.
            var serializer = new JsonSerializer();
            serializer.Serialize(writer, this);
        }
        public void Write(TextWriter writer, bool indent)
        {
            var jsonWriter = new JsonTextWriter(writer);
            jsonWriter.Formatting = indent ? Formatting.Indented : Formatting.None;
            this.Write(jsonWriter);
        }

        public void ValidateForImport()
        {
            if (this.Servers == null) this.Servers = new ServerJsonModel[0];
            if (this.Environments == null) this.Environments = new EnvironmentJsonModel[0];
            if (this.Roles == null) this.Roles = new RoleJsonModel[0];

            // The order matters: the arrays are non-null before they are looped over, and null
            // items and empty names are rejected here before the Select calls below read Name.
            ValidateUniqueNames(this.Servers, "server");
            ValidateUniqueNames(this.Environments, "environment");
            ValidateUniqueNames(this.Roles, "role");

            // Lookups ignore case to match the uniqueness check, so a server listing "prod" finds
            // an environment named "Prod".
            var environments = this.Environments.Select(e => e.Name).ToHashSet(StringComparer.OrdinalIgnoreCase);
            var roles = this.Roles.Select(r => r.Name).ToHashSet(StringComparer.OrdinalIgnoreCase);

            foreach (var server in this.Servers)
            {
                server.ValidateForImport();
                // The first unknown name stops the whole import with an exception.
                var envName = GetFirstInvalidName(server.Environments, environments);
                if (envName != null) throw new InvalidOperationException("Unknown environment \"" + envName + "\" specified in server " + server.Name + ".");
                var roleName = GetFirstInvalidName(server.Roles, roles);
                if (roleName != null) throw new InvalidOperationException("Unknown role \"" + roleName + "\" specified in server " + server.Name + ".");
            }

            foreach (var env in this.Environments)
            {
                env.ValidateForImport();
                // A null or empty parent means a root environment; any other parent must be an
                // environment in this document.
                if (!string.IsNullOrEmpty(env.ParentEnvironmentName) && !environments.Contains(env.ParentEnvironmentName))
                    throw new InvalidOperationException("Unknown parent environment \"" + env.ParentEnvironmentName + "\" specified in environment " + env.Name + ".");
            }

            foreach (var role in this.Roles)
            {
                role.ValidateForImport();
            }
        }

        /// <summary>
        /// Throws on the first null item, the first missing name, or the first name already seen
        /// ignoring case, so "Web" and "web" are duplicates.
        /// </summary>
        private static void ValidateUniqueNames(InfrastructureModelBase[] items, string typeName)
        {
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var i in items)
            {
                if (i == null) throw new InvalidOperationException("Null value in list of " + typeName + "s.");
                if (string.IsNullOrEmpty(i.Name)) throw new InvalidOperationException("Missing name of " + typeName + ".");

                if (!names.Add(i.Name)) throw new InvalidOperationException("Duplicate " + typeName + ": " + i.Name);
            }
        }
        /// <summary>
        /// Returns the first name missing from validNames, or null when every name is known or
        /// names is empty.
        /// </summary>
        private static string GetFirstInvalidName(IEnumerable<string> names, HashSet<string> validNames)
        {
            foreach (var n in names)
            {
                if (!validNames.Contains(n))
                    return n;
            }

            return null;
        }
    }
}

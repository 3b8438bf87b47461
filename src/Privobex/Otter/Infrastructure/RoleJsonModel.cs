/*
 * Models one server role for JSON, adding to the base name and variables the names of the roles it
 * depends on. Equality also compares those dependency names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Inedo.ExecutionEngine;
using Privobex.Otter.Data.Tables;
using Newtonsoft.Json;

namespace Privobex.Otter.Infrastructure
{
    public sealed class RoleJsonModel : InfrastructureModelBase, IEquatable<RoleJsonModel>
    {
        public RoleJsonModel()
        {
        }
        public RoleJsonModel(ServerRoles_Slim role, IEnumerable<ServerRoleDependencies_Extended> deps, IEnumerable<Data.Tables.Variables> variables)
            : base(role.ServerRole_Name, variables)
        {
            this.Id = role.ServerRole_Id;
            // Keeps only the depended-on role names, in row order.
            this.Dependencies = deps.Select(d => d.DependsOn_ServerRole_Name).ToArray();
        }

        [JsonProperty("dependencies", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string[] Dependencies { get; set; }

        public static bool Equals(RoleJsonModel role1, RoleJsonModel role2)
        {
            if (!InfrastructureModelBase.InternalEquals(role1, role2))
                return false;

            // When either side's Dependencies is null, only the base comparison decides. Otherwise
            // the lengths must match and every name must be shared, compared case-sensitively and
            // in any order, so ["a","b"] equals ["b","a"].
            if (role1.Dependencies != null && role2.Dependencies != null)
            {
                if (role1.Dependencies.Length != role2.Dependencies.Length)
                    return false;

                if (role1.Dependencies.Intersect(role2.Dependencies).Count() != role1.Dependencies.Length)
                    return false;
            }

            return true;
        }
        public bool Equals(RoleJsonModel other)
        {
            return RoleJsonModel.Equals(this, other);
        }
        public override bool Equals(object obj)
        {
            return this.Equals(obj as RoleJsonModel);
        }
        public override int GetHashCode()
        {
            // Hashing the name alone stays consistent with Equals, which requires equal names.
            return this.Name?.GetHashCode() ?? 0;
        }
    }
}

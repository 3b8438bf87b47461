/*
 * Models one environment for JSON export and import, adding an optional parent environment name to
 * the name and variables kept by InfrastructureModelBase. It records whether the parent was ever
 * assigned. Its ValidateForImport adds checks on the parent name to the base checks.
 */
using System;
using System.Collections.Generic;
using Inedo.ExecutionEngine;
using Privobex.Otter.Data.Tables;
using Newtonsoft.Json;

namespace Privobex.Otter.Infrastructure
{
    public sealed class EnvironmentJsonModel : InfrastructureModelBase, IEquatable<EnvironmentJsonModel>
    {
        private string parentEnvironmentName;

        public EnvironmentJsonModel()
        {
        }

        public EnvironmentJsonModel(Environments_Slim environment)
            : this(environment, null)
        {
        }

        public EnvironmentJsonModel(Environments_Slim environment, IEnumerable<Data.Tables.Variables> variables)
            : base(environment.Environment_Name, variables)
        {
            this.Id = environment.Environment_Id;
            this.ParentEnvironmentName = environment.Parent_Environment_Name;
        }

        /// <summary>
        /// Left out of the JSON when it is null, which is the case for a root environment.
        /// </summary>
        [JsonProperty("parentName", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ParentEnvironmentName
        {
            get
            {
                return this.parentEnvironmentName;
            }
            set
            {
                // The flag turns true on any assignment, even of null, so a parent set to nothing
                // can be told apart from one never given. Deserializing JSON that contains
                // parentName also sets it.
                this.parentEnvironmentName = value;
                this.ParentEnvironmentSet = true;
            }
        }
        [JsonIgnore]
        public bool ParentEnvironmentSet { get; private set; }

        public static bool Equals(EnvironmentJsonModel environment1, EnvironmentJsonModel environment2)
        {
            if (!InfrastructureModelBase.InternalEquals(environment1, environment2))
                return false;

            // Parent names compare ordinally and case-sensitively.
            return environment1.ParentEnvironmentName == environment2.ParentEnvironmentName;
        }
        public bool Equals(EnvironmentJsonModel other)
        {
            return EnvironmentJsonModel.Equals(this, other);
        }
        public override bool Equals(object obj)
        {
            return this.Equals(obj as EnvironmentJsonModel);
        }
        public override int GetHashCode()
        {
            // Hashing the name alone stays consistent with Equals, which requires equal names.
            return this.Name?.GetHashCode() ?? 0;
        }

        public override void ValidateForImport()
        {
            base.ValidateForImport();

            if (!string.IsNullOrEmpty(this.ParentEnvironmentName))
            {
                if (!RuntimeVariableName.IsLegalVariableName(this.ParentEnvironmentName))
                    throw new InvalidOperationException("Invalid characters in parent environment name: " + this.ParentEnvironmentName);
                // An environment whose parent is itself, ignoring case, is rejected here. Longer
                // cycles are not checked in this method.
                if (string.Equals(this.Name, this.ParentEnvironmentName, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException("Environment " + this.Name + " cannot be its own parent.");
            }
            else
            {
                // Writes the field, not the property, so an empty parent becomes null without
                // changing ParentEnvironmentSet.
                this.parentEnvironmentName = null;
            }
        }
    }
}

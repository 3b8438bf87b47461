/*
 * Supplies the id, name and variable dictionary shared by the environment and role models,
 * together with their common import validation. It also holds the equality helpers used by those
 * models and by AllInfrastructureJsonModel. InternalEquals compares the shared part of two models,
 * and AreEquivalent compares arrays of models without regard to order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Inedo.ExecutionEngine;
using Privobex.Otter.Data.Tables;
using Newtonsoft.Json;

namespace Privobex.Otter.Infrastructure
{
    public abstract class InfrastructureModelBase
    {
        internal InfrastructureModelBase()
        {
        }
        internal InfrastructureModelBase(string name, IEnumerable<Data.Tables.Variables> variables)
        {
            this.Name = name;
            // ToDictionary throws if two rows share a Variable_Name. A null sequence leaves
            // Variables null, so it is left out of the JSON, while an empty sequence gives an
            // empty dictionary.
            this.Variables = (variables != null) ? variables.ToDictionary(v => v.Variable_Name, v => new VariableValueJsonModel(v)) : null;
        }

        [JsonIgnore]
        public int Id { get; set; }
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name { get; set; }
        [JsonProperty("variables", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Dictionary<string, VariableValueJsonModel> Variables { get; set; }

        public virtual void ValidateForImport()
        {
            if (string.IsNullOrWhiteSpace(this.Name))
                throw new InvalidOperationException("Missing name property.");
            if (!RuntimeVariableName.IsLegalVariableName(this.Name))
                throw new InvalidOperationException("Invalid characters in name: " + this.Name);

            // After this line Variables is not null, so the loop below and later callers can
            // enumerate it.
            if (this.Variables == null)
                this.Variables = new Dictionary<string, VariableValueJsonModel>();

            foreach (var pair in this.Variables)
            {
                if (!RuntimeVariableName.IsLegalVariableName(pair.Key))
                    throw new InvalidOperationException("Invalid variable name: " + pair.Key);

                try
                {
                    // Parsing only checks the value's syntax and the result is discarded. A parse
                    // error is rethrown with the variable name, keeping the original exception as
                    // the inner one.
                    Inedo.ExecutionEngine.Variables.ProcessedString.Parse(pair.Value.Value);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("Invalid variable value for " + pair.Key + "=" + pair.Value.Value + ": " + ex.Message, ex);
                }
            }
        }

        internal static bool InternalEquals(InfrastructureModelBase value1, InfrastructureModelBase value2)
        {
            if (ReferenceEquals(value1, value2))
                return true;

            if ((object)value1 == null || (object)value2 == null)
                return false;

            // Names compare case-sensitively here, although import validation treats names
            // case-insensitively.
            if (value1.Name != value2.Name)
                return false;

            // A null dictionary equals an empty one. With equal counts, finding every key of the
            // first dictionary in the second with an equal value shows that the entries match.
            int count = value1.Variables?.Count ?? 0;
            if (count != (value2.Variables?.Count ?? 0))
                return false;

            if (count > 0)
            {
                foreach (var kvp in value1.Variables)
                {
                    VariableValueJsonModel variable;
                    if (!value2.Variables.TryGetValue(kvp.Key, out variable))
                        return false;

                    if (!kvp.Value.Equals(variable))
                        return false;
                }
            }

            return true;
        }

        internal static bool AreEquivalent<T>(T[] array1, T[] array2) where T : IEquatable<T>
        {
            int count = array1?.Length ?? 0;
            if (count != (array2?.Length ?? 0))
                return false;

            if (count > 0)
            {
                foreach (var e1 in array1)
                {
                    // Array.IndexOf uses the element type's IEquatable<T>.Equals, so order is
                    // ignored: [A, B] and [B, A] are equivalent.
                    if (Array.IndexOf(array2, e1) < 0)
                        return false;
                }
            }

            return true;
        }
    }
}

using System;
using Privobex.Otter.Data.Tables;
using Newtonsoft.Json;

namespace Privobex.Otter.Infrastructure
{
    /// <summary>
    /// A variable's value as exported: its text, its type code (S scalar, V vector, M map) and
    /// whether it is sensitive. The default instance stands for "no variable".
    /// </summary>
    public readonly struct VariableValueJsonModel : IEquatable<VariableValueJsonModel>
    {
        [JsonConstructor]
        public VariableValueJsonModel(string value, string type, bool sensitive)
        {
            this.Value = value;
            this.TypeCode = string.IsNullOrEmpty(type) ? "S" : type;
            this.Sensitive = sensitive;
        }
        public VariableValueJsonModel(Data.Tables.Variables variable)
            : this(PrivobexLib.UTF8Encoding.GetString(variable.Variable_Value ?? new byte[0]), variable.ValueType_Code, variable.Sensitive_Indicator)
        {
        }

        [JsonProperty("value")]
        public string Value { get; }
        [JsonProperty("type")]
        public string TypeCode { get; }
        [JsonProperty("sensitive", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Sensitive { get; }

        public bool Equals(VariableValueJsonModel other) => this.Value == other.Value && this.TypeCode == other.TypeCode && this.Sensitive == other.Sensitive;
        public override bool Equals(object obj) => obj is VariableValueJsonModel other && this.Equals(other);
        public override int GetHashCode() => this.Value?.GetHashCode() ?? 0;
    }
}

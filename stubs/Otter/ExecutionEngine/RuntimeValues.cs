// Stand-in for the script engine's runtime value types (variable names, scalar/vector/map values,
// runtime variables, qualified operation names).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Inedo.ExecutionEngine
{
    public enum RuntimeValueType
    {
        Scalar,
        Vector,
        Map
    }

    /// <summary>A variable name with its type, written $name, @name or %name.</summary>
    public sealed class RuntimeVariableName : IEquatable<RuntimeVariableName>
    {
        private static readonly Regex LegalName = new Regex(@"^[A-Za-z0-9_][A-Za-z0-9_\-]*$", RegexOptions.Compiled);

        public RuntimeVariableName(string name, RuntimeValueType type)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            this.Name = name;
            this.Type = type;
        }

        public string Name { get; }
        public RuntimeValueType Type { get; }

        public static bool IsLegalVariableName(string name) => !string.IsNullOrEmpty(name) && LegalName.IsMatch(name);

        public static RuntimeVariableName Parse(string prefixedName)
        {
            if (string.IsNullOrEmpty(prefixedName) || prefixedName.Length < 2)
                throw new FormatException($"\"{prefixedName}\" is not a variable name.");

            var type = prefixedName[0] switch
            {
                '$' => RuntimeValueType.Scalar,
                '@' => RuntimeValueType.Vector,
                '%' => RuntimeValueType.Map,
                _ => throw new FormatException($"\"{prefixedName}\" does not start with $, @ or %.")
            };
            var name = prefixedName.Substring(1);
            if (!IsLegalVariableName(name))
                throw new FormatException($"\"{name}\" is not a legal variable name.");

            return new RuntimeVariableName(name, type);
        }

        public bool Equals(RuntimeVariableName other) => other is not null && this.Type == other.Type && string.Equals(this.Name, other.Name, StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => this.Equals(obj as RuntimeVariableName);
        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(this.Name);
        public override string ToString() => (this.Type == RuntimeValueType.Vector ? "@" : this.Type == RuntimeValueType.Map ? "%" : "$") + this.Name;
    }

    /// <summary>A scalar string, a vector of values or a map of values.</summary>
    public readonly struct RuntimeValue
    {
        private readonly object value;

        public RuntimeValue(string value)
        {
            this.value = value ?? string.Empty;
            this.ValueType = RuntimeValueType.Scalar;
        }
        public RuntimeValue(IEnumerable<RuntimeValue> values)
        {
            this.value = (values ?? Enumerable.Empty<RuntimeValue>()).ToList().AsReadOnly();
            this.ValueType = RuntimeValueType.Vector;
        }
        public RuntimeValue(IDictionary<string, RuntimeValue> values)
        {
            this.value = new Dictionary<string, RuntimeValue>(values ?? new Dictionary<string, RuntimeValue>(), StringComparer.OrdinalIgnoreCase);
            this.ValueType = RuntimeValueType.Map;
        }

        public static implicit operator RuntimeValue(string value) => new RuntimeValue(value);

        public RuntimeValueType ValueType { get; }

        public string AsString() => this.ValueType == RuntimeValueType.Scalar ? (string)this.value ?? string.Empty : null;
        public IReadOnlyList<RuntimeValue> AsEnumerable() => this.value as IReadOnlyList<RuntimeValue>;
        public IReadOnlyDictionary<string, RuntimeValue> AsDictionary() => this.value as Dictionary<string, RuntimeValue>;

        public override string ToString()
        {
            switch (this.ValueType)
            {
                case RuntimeValueType.Vector:
                    return "@(" + string.Join(", ", this.AsEnumerable()) + ")";
                case RuntimeValueType.Map:
                    return "%(" + string.Join(", ", this.AsDictionary().Select(p => p.Key + ": " + p.Value)) + ")";
                default:
                    return this.AsString() ?? string.Empty;
            }
        }
    }

    public interface IRuntimeVariable
    {
        RuntimeVariableName Name { get; }
        RuntimeValue GetValue();
        Task ExpandValueAsync(Func<RuntimeValue, ValueTask<RuntimeValue>> evaluateAsync);
    }

    /// <summary>An operation name, optionally qualified by its namespace: Ns::Name.</summary>
    public sealed class QualifiedName
    {
        public QualifiedName(string @namespace, string name)
        {
            this.Namespace = @namespace;
            this.Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public string Namespace { get; }
        public string Name { get; }
        public string FullName => string.IsNullOrEmpty(this.Namespace) ? this.Name : this.Namespace + "::" + this.Name;

        public static QualifiedName TryParse(string s)
        {
            s = s?.Trim();
            if (string.IsNullOrEmpty(s))
                return null;

            var parts = s.Split(new[] { "::" }, StringSplitOptions.None);
            if (parts.Length > 2 || parts.Any(p => !RuntimeVariableName.IsLegalVariableName(p)))
                return null;

            return parts.Length == 2 ? new QualifiedName(parts[0], parts[1]) : new QualifiedName(null, parts[0]);
        }

        public override string ToString() => this.FullName;
    }
}

namespace Inedo.ExecutionEngine.Executer
{
    /// <summary>Raised when an execution cannot go on; its message is shown to the user.</summary>
    public partial class ExecutionFailureException : Exception
    {
        public ExecutionFailureException(string message) : base(message)
        {
        }
    }

    public class VariableEvaluationException : Exception
    {
        public VariableEvaluationException(string message) : base(message)
        {
        }
    }
}

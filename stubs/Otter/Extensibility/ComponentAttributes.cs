// Stand-in for the SDK's component naming and metadata attributes (ScriptAlias, ScriptNamespace,
// ExtensionConfigurationVariable) and the component kinds found by them.
using System;

namespace Privobex.Extensibility
{
    /// <summary>The name a component is called by in scripts; a component may have several.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true, Inherited = false)]
    public sealed class ScriptAliasAttribute : Attribute
    {
        public ScriptAliasAttribute(string alias) => this.Alias = alias;
        public string Alias { get; }
        public bool Obsolete { get; set; }
    }

    /// <summary>The namespace of an operation, as in Ns::Name.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, Inherited = false)]
    public sealed class ScriptNamespaceAttribute : Attribute
    {
        public ScriptNamespaceAttribute(string name) => this.Name = name;
        public string Name { get; }
        public bool PreferUnqualified { get; set; }
    }

    public enum ExpectedValueDataType
    {
        Any,
        Scalar,
        Vector,
        Map
    }

    /// <summary>Marks a variable function as a configuration variable of its extension.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ExtensionConfigurationVariableAttribute : Attribute
    {
        public ExpectedValueDataType Type { get; set; }
        public Type SuggestionProvider { get; set; }
        public bool Required { get; set; }
    }

    /// <summary>A component type found in an extension, with the component kind it derives from.</summary>
    public sealed class ExtensionComponent
    {
        public ExtensionComponent(Type componentType, Type componentBaseType, string extensionName)
        {
            this.ComponentType = componentType;
            this.ComponentBaseType = componentBaseType;
            this.ExtensionName = extensionName;
        }

        public Type ComponentType { get; }
        public Type ComponentBaseType { get; }
        public string ExtensionName { get; }
    }
}

namespace Privobex.Extensibility.VariableFunctions
{
    /// <summary>A function called from scripts as $Name(args).</summary>
    public abstract partial class VariableFunction
    {
    }
}

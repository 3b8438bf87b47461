/*
 * Describes configuration variables that extensions declare as VariableFunction components marked
 * with both ExtensionConfigurationVariableAttribute and ScriptAliasAttribute. The constructor
 * reads each variable's name, type, suggestion provider, required flag, description and default
 * from attributes on the component type. The full set is built lazily on the first static lookup
 * and is keyed by alias, ignoring case. GetConfigurationVariables then finds the stored variable
 * rows whose name equals the alias.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using Privobex.Extensibility;
using Privobex.Extensibility.VariableFunctions;
using Privobex.Otter.Data;
using Privobex.Otter.Data.Tables;
using Privobex.Web;

namespace Privobex.Otter.Variables
{
    public sealed class ExtensionConfigurationVariable
    {
        /// <summary>
        /// When two components share an alias ignoring case, only the first one met is kept.
        /// PublicationOnly lets concurrent first callers each build the dictionary while a single
        /// result is published to all of them.
        /// </summary>
        private static readonly Lazy<IDictionary<string, ExtensionConfigurationVariable>> allConfigurationVariable = new Lazy<IDictionary<string, ExtensionConfigurationVariable>>(
            () => ExtensionsManager.GetExtensions()
                .SelectMany(e => e.AllComponents, (e, c) => new { Extension = e, Component = c })
                .Where(a => a.Component.ComponentBaseType == typeof(VariableFunction))
                .Where(a => Attribute.IsDefined(a.Component.ComponentType, typeof(ExtensionConfigurationVariableAttribute)))
                .Where(a => Attribute.IsDefined(a.Component.ComponentType, typeof(ScriptAliasAttribute)))
                .Select(a => new ExtensionConfigurationVariable(a.Component))
                .GroupBy(v => v.Name, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(v => v.Key, v => v.First(), StringComparer.OrdinalIgnoreCase),
            LazyThreadSafetyMode.PublicationOnly
            );

        public string Name { get; }
        public ExpectedValueDataType Type { get; }
        public Type SuggestionProvider { get; }
        public bool Required { get; }
        public string Description { get; }
        public string DefaultValue { get; }
        public string ExtensionName { get; }

        public IList<Data.Tables.Variables> GetConfigurationVariables()
        {
            // Loads every variable row and filters in memory by name, ignoring case.
            return DB.Variables_GetVariables()
                .Where(v => string.Equals(v.Variable_Name, this.Name, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        public static bool IsDefined(string name) => allConfigurationVariable.Value.ContainsKey(name);
        public static ExtensionConfigurationVariable GetExtensionVariable(string variableName)
        {
            // The dictionary indexer throws KeyNotFoundException for an unknown name; IsDefined
            // checks this first.
            return allConfigurationVariable.Value[variableName];
        }
        public static IList<ExtensionConfigurationVariable> GetAllExtensionVariables() => allConfigurationVariable.Value.Values.ToList();

        public static IList<ExtensionConfigurationVariable> GetExtensionVariables(string extensionName)
        {
            return allConfigurationVariable.Value.Values.Where(e => string.Equals(extensionName, e.ExtensionName, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        public ExtensionConfigurationVariable(ExtensionComponent component)
        {
            var type = component.ComponentType;
            var metadata = type.GetCustomAttribute<ExtensionConfigurationVariableAttribute>();
            var alias = type.GetCustomAttribute<ScriptAliasAttribute>();

            // Both attributes must be present on the type, otherwise alias or metadata is null
            // here; the lazy set filters on both before calling this constructor.
            this.Name = alias.Alias;
            this.Type = metadata.Type;
            this.SuggestionProvider = metadata.SuggestionProvider;
            this.Required = metadata.Required;
            this.Description = type.GetCustomAttribute<DescriptionAttribute>()?.Description;
            // The default is kept as text; a missing attribute or a null value gives null.
            this.DefaultValue = type.GetCustomAttribute<DefaultValueAttribute>()?.Value?.ToString();
            this.ExtensionName = component.ExtensionName;
        }
    }
}

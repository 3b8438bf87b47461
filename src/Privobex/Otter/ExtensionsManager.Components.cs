using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Privobex.Extensibility;
using Privobex.Extensibility.Operations;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Extensibility.ScriptLanguages;
using Privobex.Extensibility.VariableFunctions;
using Privobex.Extensibility.VariableTemplates;

namespace Privobex.Otter
{
    /// <summary>
    /// Components are found by their attributes: an operation is a class named by
    /// [ScriptAlias] in the [ScriptNamespace] it declares, in this program or a loaded extension.
    /// </summary>
    public static partial class ExtensionsManager
    {
        private static readonly Type[] componentBaseTypes = { typeof(VariableFunction), typeof(VariableTemplateType), typeof(RaftRepository2), typeof(ScriptLanguageInfo) };
        // Every lookup reads these instead of all loaded types; an assembly loaded later is found too.
        private static readonly LazyCached<Type[]> aliasedTypes = ReloadOnAssemblyLoad(() => LoadedTypes().Where(t => t.IsDefined(typeof(ScriptAliasAttribute), false)).ToArray());
        private static readonly LazyCached<Type[]> scriptLanguageTypes = ReloadOnAssemblyLoad(() => LoadedTypes().Where(t => typeof(ScriptLanguageInfo).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).ToArray());

        /// <summary>
        /// Returns the operation type called Ns::Name, or null. A null or empty namespace matches
        /// operations whose namespace prefers unqualified names, and those with none.
        /// </summary>
        public static Type TryGetOperation(string @namespace, string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            foreach (var type in aliasedTypes.Value)
            {
                if (!typeof(Operation).IsAssignableFrom(type) || !type.GetCustomAttributes<ScriptAliasAttribute>(false).Any(a => string.Equals(a.Alias, name, StringComparison.OrdinalIgnoreCase)))
                    continue;

                var ns = type.GetCustomAttribute<ScriptNamespaceAttribute>(false) ?? type.Assembly.GetCustomAttribute<ScriptNamespaceAttribute>();
                if (string.IsNullOrEmpty(@namespace) ? ns == null || ns.PreferUnqualified : string.Equals(ns?.Name, @namespace, StringComparison.OrdinalIgnoreCase))
                    return type;
            }

            return null;
        }

        /// <summary>
        /// The script languages: every concrete ScriptLanguageInfo subclass with a parameterless
        /// constructor.
        /// </summary>
        public static IEnumerable<ScriptLanguageInfo> GetScriptLanguages()
        {
            return scriptLanguageTypes.Value
                .Select(t => (ScriptLanguageInfo)Activator.CreateInstance(t))
                .ToList();
        }

        internal static IEnumerable<ExtensionComponent> GetComponents(Assembly assembly, string extensionName)
        {
            foreach (var type in SafeGetTypes(assembly).Where(t => t.IsClass && !t.IsAbstract))
            {
                var baseType = componentBaseTypes.FirstOrDefault(b => b.IsAssignableFrom(type));
                if (baseType != null)
                    yield return new ExtensionComponent(type, baseType, extensionName);
            }
        }

        private static LazyCached<Type[]> ReloadOnAssemblyLoad(Func<Type[]> load)
        {
            var cached = new LazyCached<Type[]>(load);
            AppDomain.CurrentDomain.AssemblyLoad += (s, e) => cached.Invalidate();
            return cached;
        }

        private static IEnumerable<Type> LoadedTypes() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(SafeGetTypes);

        private static IEnumerable<Type> SafeGetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }
    }

    public sealed partial class LoadedExtension
    {
        /// <summary>
        /// The components of the extension's assembly (none when it failed to load).
        /// </summary>
        public IEnumerable<ExtensionComponent> AllComponents => AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => !a.IsDynamic && string.Equals(a.GetName().Name, this.Name, StringComparison.OrdinalIgnoreCase))
            .SelectMany(a => ExtensionsManager.GetComponents(a, this.Name));
    }
}

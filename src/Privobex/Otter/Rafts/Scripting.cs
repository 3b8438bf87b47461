using System;
using System.Linq;
using System.Reflection;
using Privobex.Extensibility;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Extensibility.ScriptLanguages;

#nullable enable

namespace Privobex.Otter.Rafts
{
    public static class Scripting
    {
        /// <summary>
        /// Gets the script info from its raft.
        /// </summary>
        /// <param name="scriptId">The ID of the item.</param>
        /// <returns>ScriptInfo.</returns>
        public static ScriptInfo GetScriptInfo(RaftItemId scriptId)
        {
            // The type is checked first; a non-Script ID returns an error result without loading
            // anything.
            if (scriptId.ItemType != RaftItemType.Script)
                return new ScriptInfo(new ArgumentException($"{scriptId.ItemName} is a {scriptId.ItemType}; expected {RaftItemType.Script}"));

            return GetScriptInfo(RaftItems.GetItem(scriptId));
        }

        /// <summary>
        /// Gets a host for an instance of a script language.
        /// </summary>
        /// <param name="itemLoadResults">An already-loaded raft item.</param>
        /// <returns>ScriptInfo.</returns>
        public static ScriptInfo GetScriptInfo(RaftItemLoadResults itemLoadResults)
        {
            if (!itemLoadResults.Exists)
                return new ScriptInfo(new ArgumentException("Script " + itemLoadResults.RaftItemId.ToScopedString() + " does not exist."));

            return GetScriptInfo(itemLoadResults.Item);
        }

        /// <summary>
        /// Gets the script info from an already-loaded raft item.
        /// </summary>
        /// <param name="item">An already-loaded raft item.</param>
        /// <returns>ScriptInfo.</returns>
        public static ScriptInfo GetScriptInfo(RaftItem2 item)
        {
            if (item.ItemType != RaftItemType.Script)
                return new ScriptInfo(new ArgumentException($"Script {item.ItemName} is a {item.ItemType}, not a Script."));
            // Names without a dot, and null names, are rejected. The extension used below keeps
            // its leading dot, for example ".ps1" from "check.ps1".
            if (item.ItemName?.LastIndexOf('.') is not int extensionIndex || extensionIndex == -1)
                return new ScriptInfo(new ArgumentException("Script " + item.ItemName + " does not have a file extension."));

            // Matching is an exact, case-sensitive comparison with each language's FileExtension,
            // including the dot taken from the name.
            var language = GetLanguageInfo(item.ItemName.Substring(extensionIndex));
            if (language == null)
            {
                // On failure, the message lists every registered extension so the caller can see
                // which ones are valid.
                var knownExtensions = string.Join(", ", ExtensionsManager.GetScriptLanguages().Select(p => p.FileExtension));
                return new ScriptInfo(new ArgumentException("Script " + item.ItemName + " has an unknown extension (expected one of: " + knownExtensions + ")."));
            }

            return language.GetScriptInfo(item);
        }

        /// <summary>
        /// Finds the script language class from the provided name (file extension without leading period).
        /// </summary>
        /// <param name="scriptId">The file name for the script (or any file with the same extension).</param>
        /// <returns>Script language type if found; otherwise null.</returns>
        public static ScriptLanguageInfo? GetLanguageInfo(RaftItemId scriptId)
        {
            // Returns null rather than an error for names without an extension.
            if (scriptId.ItemName?.LastIndexOf('.') is not int extensionIndex || extensionIndex < 0)
                return null;

            return GetLanguageInfo(scriptId.ItemName.Substring(extensionIndex));
        }

        /// <summary>
        /// Finds the script language class from the provided name (file extension).
        /// </summary>
        /// <param name="fileExtension">The file extension for the script (without leading period).</param>
        /// <returns>Script language type if found; otherwise null.</returns>
        public static ScriptLanguageInfo? GetLanguageInfo(string? fileExtension)
        {
            if (fileExtension == null) return null;

            foreach (var language in ExtensionsManager.GetScriptLanguages())
            {
                if (language.FileExtension == fileExtension) return language; 
            }
            return null;
        }

        /// <summary>
        /// Each of these returns null when the language, the operation type or its alias attribute
        /// is absent.
        /// </summary>
        public static string? GetCallOperationAlias(this ScriptLanguageInfo language) => language?.CallOperationType?.GetCustomAttribute<ScriptAliasAttribute>()?.Alias;
        public static string? GetVerifyOperationAlias(this ScriptLanguageInfo language) => language?.VerifyOperationType?.GetCustomAttribute<ScriptAliasAttribute>()?.Alias;
        public static string? GetEnsureOperationAlias(this ScriptLanguageInfo language) => language?.EnsureOperationType?.GetCustomAttribute<ScriptAliasAttribute>()?.Alias;
    }
}

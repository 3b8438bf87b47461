// Stand-in for the SDK's script language contracts (Privobex.Extensibility.ScriptLanguages):
// a language registered for a file extension turns a raft item into script information.
using System;
using System.Collections.Generic;
using Privobex.Extensibility.RaftRepositories;

namespace Privobex.Extensibility.ScriptLanguages
{
    public enum ScriptParameterUsage
    {
        Default,
        Input,
        Environment,
        Arguments
    }

    public enum ScriptParameterType
    {
        Text,
        Checkbox,
        CheckboxWithValue,
        MultiSelectList
    }

    public sealed class ScriptParameterInfo
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string DefaultValue { get; set; }
        public bool Sensitive { get; set; }
        public bool Optional { get; set; }
        public ScriptParameterUsage Usage { get; set; }
        public ScriptParameterType Type { get; set; }
        public IReadOnlyList<string> SuggestableValues { get; set; }
    }

    /// <summary>What a script declares, or the error met while reading it.</summary>
    public sealed class ScriptInfo
    {
        public ScriptInfo(IEnumerable<ScriptParameterInfo> parameters, string description = null)
        {
            this.Parameters = new List<ScriptParameterInfo>(parameters ?? new ScriptParameterInfo[0]).AsReadOnly();
            this.Description = description;
        }
        public ScriptInfo(Exception error)
        {
            this.Error = error ?? throw new ArgumentNullException(nameof(error));
            this.Parameters = new ScriptParameterInfo[0];
        }

        public IReadOnlyList<ScriptParameterInfo> Parameters { get; }
        public string Description { get; }
        public Exception Error { get; }
    }

    /// <summary>
    /// A script language: its file extension, name, the operations that run it and how its scripts
    /// are read. A language is a subclass with a parameterless constructor.
    /// </summary>
    public abstract class ScriptLanguageInfo
    {
        private readonly Func<RaftItem2, ScriptInfo> getScriptInfo;

        protected ScriptLanguageInfo(string fileExtension, string languageName, Func<RaftItem2, ScriptInfo> getScriptInfo, Type callOperationType = null, Type verifyOperationType = null, Type ensureOperationType = null)
        {
            this.FileExtension = fileExtension;
            this.LanguageName = languageName;
            this.getScriptInfo = getScriptInfo ?? throw new ArgumentNullException(nameof(getScriptInfo));
            this.CallOperationType = callOperationType;
            this.VerifyOperationType = verifyOperationType;
            this.EnsureOperationType = ensureOperationType;
        }

        /// <summary>The extension with its leading dot, e.g. ".ps1".</summary>
        public string FileExtension { get; }
        public string LanguageName { get; }
        public Type CallOperationType { get; }
        public Type VerifyOperationType { get; }
        public Type EnsureOperationType { get; }

        public ScriptInfo GetScriptInfo(RaftItem2 item) => this.getScriptInfo(item);
    }
}

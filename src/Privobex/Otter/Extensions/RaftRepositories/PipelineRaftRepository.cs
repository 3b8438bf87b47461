/*
 * Acts as a repository that forwards each storage operation to another raft, chosen by environment
 * name from a multi-line "Environment=Raft" mapping. GetEnvironmentRaftMap parses that text and
 * serves two callers. SetEnvironment uses it to pick, create and keep the inner raft, and
 * TestConfigurationAsync uses it to report syntax errors. SetEnvironment must succeed before any
 * forwarding member is called, and the inner raft it creates is disposed along with this instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Inedo.Documentation;
using Privobex.Extensibility;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Extensibility.UserDirectories;
using Inedo.ExecutionEngine;
using Inedo.ExecutionEngine.Executer;
using Inedo.Serialization;
using Privobex.Web;

namespace Privobex.Otter.Extensions.RaftRepositories
{
    [DisplayName("Pipeline")]
    [Description("Virtual raft that allows other rafts to be used during jobs based on the current environment.")]
    public sealed class PipelineRaftRepository : RaftRepository
    {
        /// <summary>
        /// Inner raft chosen by SetEnvironment; while null, every forwarding member throws through
        /// GetRaft.
        /// </summary>
        private RaftRepository raft;

        [Required]
        [Persistent]
        [FieldEditMode(FieldEditMode.Multiline)]
        [DisplayName("Environment rafts")]
        [Description("This is a virtual raft that selects other rafts based on environment. Enter environment-raft mappings one per line in the format \"Environment=Raft\". If no match is found, an error will be raised.")]
        public string EnvironmentRafts { get; set; }

        /// <summary>
        /// Before an environment is set, these report false instead of throwing.
        /// </summary>
        public override bool IsReadOnly => this.raft?.IsReadOnly ?? false;
        public override bool SupportsVersioning => this.raft?.SupportsVersioning ?? false;

        public string CurrentRaft { get; private set; }

        /// <summary>
        /// Returns null only when the text is blank. Otherwise it returns a map, possibly empty,
        /// that skips each malformed line and adds one message per skipped line when errors is
        /// given. Example: "Prod = RaftA\nTest=" gives {Prod: RaftA} plus one error for "Test=".
        /// Keys compare case-insensitively.
        /// </summary>
        public Dictionary<string, string> GetEnvironmentRaftMap(List<string> errors = null)
        {
            if (string.IsNullOrWhiteSpace(this.EnvironmentRafts))
            {
                errors?.Add("At least one environment must be specified.");
                return null;
            }

            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // Splits on LF with an optional preceding CR, so both Windows and Unix line endings
            // give the same lines.
            foreach (var line in Regex.Split(this.EnvironmentRafts, @"\r?\n"))
            {
                if (string.IsNullOrWhiteSpace(line))
                    continue;

                // The limit of 2 splits only at the first '=', so "Env=a=b" maps Env to "a=b".
                var parts = line.Trim().Split(new[] { '=' }, 2);
                if (parts.Length != 2)
                {
                    errors?.Add($"Expected = after \"{line}\".");
                    continue;
                }

                var env = parts[0].Trim();
                if (string.IsNullOrEmpty(env))
                {
                    errors?.Add($"Missing environment name in \"{line}\".");
                    continue;
                }

                var raft = parts[1].Trim();
                if (string.IsNullOrEmpty(raft))
                {
                    errors?.Add($"Missing raft name after = in \"{line}\".");
                    continue;
                }

                // Indexer assignment means a repeated environment, matched ignoring case, keeps
                // the last raft listed instead of throwing.
                map[env] = raft;
            }

            return map;
        }

        /// <summary>
        /// Failures surface as ExecutionFailureException so a running job reports them as
        /// configuration errors.
        /// </summary>
        public void SetEnvironment(string environmentName)
        {
            var errors = new List<string>();
            var map = this.GetEnvironmentRaftMap(errors);
            if (map == null)
            {
                if (errors.Count > 0)
                    throw new ExecutionFailureException($"Configuration error on \"{this.RaftName}\" pipeline raft: " + string.Join(Environment.NewLine, errors));

                throw new ExecutionFailureException($"Invalid configuration on \"{this.RaftName}\" pipeline raft.");
            }

            // A map built from partly invalid text is still used, so only the line for this
            // environment has to be valid; lookup ignores case.
            if (!map.TryGetValue(environmentName, out string raftName))
            {
                throw new ExecutionFailureException($"Environment \"{environmentName}\" not defined in pipeline raft \"{this.RaftName}\".");
            }

            // A null result from the factory means no raft with that name exists.
            var inner = Factory.CreateRaft(raftName) ?? throw new ExecutionFailureException($"Raft \"{raftName}\" for \"{environmentName}\" on pipeline raft \"{this.RaftName}\" not found.");
            // The inner raft inherits this raft's open options, with TrustVersions added on top.
            this.raft = new LegacyRaftRepository(inner) { OpenOptions = this.OpenOptions | OpenRaftOptions.TrustVersions };
            if (this.raft is PipelineRaftRepository)
            {
                throw new ExecutionFailureException($"Raft \"{raftName}\" for \"{environmentName}\" on pipeline raft \"{this.RaftName}\" refers to another pipeline raft.");
            }

            // Holds the raft name exactly as written in the mapping, and is set only after the
            // inner raft was created.
            this.CurrentRaft = raftName;
        }

        /// <summary>
        /// Each member here delegates unchanged to the inner raft, so it throws
        /// InvalidOperationException until SetEnvironment has succeeded.
        /// </summary>
        public override Task<IEnumerable<RaftItem>> GetRaftItemsAsync() => this.GetRaft().GetRaftItemsAsync();
        public override Task<IEnumerable<RaftItem>> GetRaftItemsAsync(RaftItemType type) => this.GetRaft().GetRaftItemsAsync(type);
        public override Task<RaftItem> GetRaftItemAsync(RaftItemType type, string name, string version) => this.GetRaft().GetRaftItemAsync(type, name, version);
        public override Task<IEnumerable<RaftItemVersion>> GetRaftItemVersionsAsync(RaftItemType type, string name) => this.GetRaft().GetRaftItemVersionsAsync(type, name);
        public override Task<IReadOnlyDictionary<RuntimeVariableName, string>> GetVariablesAsync() => this.GetRaft().GetVariablesAsync();
        public override Task<Stream> OpenRaftItemAsync(RaftItemType type, string name, FileMode fileMode, FileAccess fileAccess, string version) => this.GetRaft().OpenRaftItemAsync(type, name, fileMode, fileAccess, version);
        public override Task<IEnumerable<string>> GetProjectsAsync(bool recursive) => this.GetRaft().GetProjectsAsync(recursive);
        public override Task<RaftRepository> GetProjectScopedRaftRepositoryAsync(string project) => this.GetRaft().GetProjectScopedRaftRepositoryAsync(project);

        public override Task DeleteRaftItemAsync(RaftItemType type, string name) => this.GetRaft().DeleteRaftItemAsync(type, name);
        public override Task<bool> DeleteVariableAsync(RuntimeVariableName name) => this.GetRaft().DeleteVariableAsync(name);
        public override Task SetVariableAsync(RuntimeVariableName name, string value) => this.GetRaft().SetVariableAsync(name, value);

        public override Task CommitAsync(IUserDirectoryUser user) => this.GetRaft().CommitAsync(user);

        /// <summary>
        /// Checks only the mapping syntax; it does not confirm that the named environments or rafts
        /// exist. Blank text yields a single failure message.
        /// </summary>
        public override Task<ConfigurationTestResult> TestConfigurationAsync()
        {
            var errors = new List<string>();
            this.GetEnvironmentRaftMap(errors);
            if (errors.Count == 0)
                return Task.FromResult(ConfigurationTestResult.Success);

            return Task.FromResult(ConfigurationTestResult.Failure(errors));
        }

        /// <summary>
        /// The inner raft was created by SetEnvironment, so it is disposed here, but only on the
        /// disposing path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this.raft?.Dispose();

            base.Dispose(disposing);
        }

        /// <exception cref="InvalidOperationException">Environment not set on pipeline raft. Use SetEnvironment.</exception>
        private RaftRepository GetRaft() => this.raft ?? throw new InvalidOperationException($"Pipeline raft has not been initialized with the current environment.");
    }
}

/*
 * Defines a job template (description, usage flags, an optional API key restriction, the job
 * configuration and its variables) that is stored as a raft item in either JSON or an older XML
 * form. Loading runs from LoadFromRaft through RaftItems.GetItem to LoadFromRaftItem, which
 * returns a JobTemplateLoadResults carrying either the parsed template or an error string.
 * ValidateTemplate gathers errors from a JSON round trip and a missing script, and warnings for
 * target server names the database does not know. RaftItemIdSerializer writes RaftItemId values as
 * their string form for both JSON and the persistence XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privobex.Data;
using Privobex.Extensibility;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Extensibility.ScriptLanguages;
using Privobex.Extensibility.VariableTemplates;
using Privobex.Otter.Data;
using Privobex.Otter.Rafts;
using Inedo.Serialization;
using Privobex.Web;
using Newtonsoft.Json;

namespace Privobex.Otter.Jobs
{
    public sealed class JobTemplate
    {
        /// <summary>
        /// Backing list for JobVariables; it is created once and never replaced, so the getter
        /// never returns null.
        /// </summary>
        private readonly List<TemplateVariable> jobVariables = new List<TemplateVariable>();

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the template usage.
        /// </summary>
        public JobTemplateUsage TemplateUsage { get; set; }

        /// <summary>
        /// Gets or sets an API key name that is the only allowed key to use this template.
        /// </summary>
        public string RestrictToApiKey { get; set; }

        /// <summary>
        /// Gets or sets the job configuration.
        /// </summary>
        public JobConfiguration JobConfiguration { get; set; } = new JobConfiguration();

        /// <summary>
        /// Gets or sets the variables.
        /// </summary>
        public IList<TemplateVariable> JobVariables
        {
            get
            {
                return this.jobVariables;
            }
            set
            {
                // Assigning null leaves the list empty rather than null, and the entries are
                // copied, so later changes to the assigned collection do not reach the template.
                this.jobVariables.Clear();
                if (value != null)
                    this.jobVariables.AddRange(value);
            }
        }

        public static JobTemplateLoadResults LoadFromRaft(string jobTemplateName)
        {
            // Parses the name as a job template raft item id, then loads it through the same path
            // as an id.
            return LoadFromRaft(RaftItemId.TryParse(RaftItemType.JobTemplate, jobTemplateName));
        }
        public static JobTemplateLoadResults LoadFromRaft(RaftItemId jobTemplateId)
        {
            return LoadFromRaftItem(RaftItems.GetItem(jobTemplateId));
        }
        public static JobTemplate CreateFromJson(string templateJson)
        {
            // Null and empty input both throw ArgumentNullException instead of reaching the JSON
            // parser.
            if (string.IsNullOrEmpty(templateJson))
                throw new ArgumentNullException(nameof(templateJson));

            return JsonConvert.DeserializeObject<JobTemplate>(templateJson);
        }

        public string ToJson()
        {
            // Null properties and properties at their default value are left out, so a false flag,
            // a zero TemplateUsage or a null RestrictToApiKey does not appear in the output.
            return JsonConvert.SerializeObject(this, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore });
        }

        public static JobTemplateLoadResults LoadFromRaftItem(RaftItemLoadResults item)
        {
            // A missing item gives a result built only from the id and an error string, so both
            // Exists and Valid report false.
            if (!item.Exists)
            {
                var error = $"\"{item.RaftItemId.ToScopedString()}\" was not found in Global release templates.";

                return new JobTemplateLoadResults(
                    item.RaftItemId,
                    error
                );
            }

            // The item exists but is of another type, so the result keeps the item (Exists true)
            // and passes the message as templateOrError (Valid false).
            if (item.Item.ItemType != RaftItemType.JobTemplate)
            {
                return new JobTemplateLoadResults(
                    item,
                    $"\"{item.ItemName}\" is a {item.Item.ItemType} and not a job template."
                );
            }

            var templateContent = item.Item.ReadAllText();
            JobTemplate template;
            try
            {
                if (string.IsNullOrEmpty(templateContent))
                {
                    // Empty content yields a default template whose JobConfiguration comes from
                    // the property initializer.
                    template = new JobTemplate();
                }
                else if (templateContent.FirstOrDefault() == '<')
                {
                    // Content starting with '<' is read as the older XML format; the type name is
                    // rewritten so the persisted XML maps to the nested LegacyJobTemplate, which
                    // is then converted.
                    templateContent = templateContent.Replace("Privobex.Otter.Jobs.JobTemplate", "Privobex.Otter.Jobs.LegacyJobTemplate");
                    template = Persistence.DeserializeFromPersistedObjectXml<LegacyJobTemplate>(templateContent).ToJobTemplate();
                }
                else
                {
                    template = JsonConvert.DeserializeObject<JobTemplate>(templateContent);
                }
            }
            catch (Exception ex)
            {
                // Any parse or conversion exception becomes an error result holding only the id
                // and the message, so Exists reports false here even though the item was read.
                return new JobTemplateLoadResults(item.RaftItemId, ex.Message);
            }

            // JSON that sets JobConfiguration to null arrives here as null, because the
            // initializer only supplies a value when the key is absent.
            if (template.JobConfiguration == null)
            {
                return new JobTemplateLoadResults(
                    item,
                    $"Job template \"{item.ItemName}\" is missing JobConfiguration."
                );
            }

            template.JobConfiguration = template.JobConfiguration ?? new JobConfiguration();

            // The success result carries both the item and the template, so Exists and Valid are
            // both true.
            return new JobTemplateLoadResults(item, template);
        }

        public JobTemplateValidationResult ValidateTemplate()
            => new JobTemplateValidationResult(this.GetErrors(), this.GetWarnings());
        private IEnumerable<string> GetErrors()
        {
            string error = null;
            try
            {
                // Round-trips the template through ToJson and CreateFromJson; if that throws, its
                // message is the only error and the script check is skipped.
                CreateFromJson(this.ToJson());
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            if (error != null)
            {
                yield return error;
                yield break;
            }

            if (this.JobConfiguration.ScriptId == null)
                yield return "The script to run is not set.";
        }
        private IEnumerable<string> GetWarnings()
        {
            // Blank names and names beginning with "$" are not checked against the database.
            var serverNames = this.JobConfiguration.ServerNames
                .Where(s => !string.IsNullOrEmpty(s))
                .Where(s => !s.StartsWith("$"));

            if (serverNames.Any())
            {
                // Server names are loaded only when at least one name needs checking, into a
                // case-insensitive set.
                var allServers = DB.Servers_GetServers((YNIndicator)true).Select(s => s.Server_Name).ToHashSet(StringComparer.OrdinalIgnoreCase);

                var badServerNames = serverNames.Where(s => !allServers.Contains(s));
                // Only the first unknown name is reported: with servers web1 and web2 in the
                // database, the names ["web1", "WEB2", "x"] give one warning naming x.
                if (badServerNames.Any())
                    yield return "A referenced target server name " + badServerNames.First() + " does not exist.";
            }
        }

        /// <summary>
        /// Older XML-persisted job template format.
        /// </summary>
        [PersistFrom("Privobex.Otter.Jobs.LegacyJobTemplate,OtterCoreEx")]
        private sealed class LegacyJobTemplate
        {
            public int TemplateId { get; private set; }
            public string TemplateName { get; private set; }
            [Persistent]
            public string Description { get; set; }
            [Persistent]
            public string PlanName { get; set; }
            [Persistent]
            public string JobName { get; set; }
            [Persistent]
            public JobTemplateTargeting Targeting { get; set; }
            [Persistent]
            public IList<string> ServerNames { get; set; }
            [Persistent]
            public IList<string> EnvironmentNames { get; set; }
            [Persistent]
            public IList<string> RoleNames { get; set; }
            [Persistent]
            public IDictionary<string, string> Variables { get; set; }
            [Persistent]
            public string TriggerKey { get; set; }
            public bool AllowUrlTrigger { get; set; }

            /// <summary>
            /// Targeting is picked in order servers, roles, environments, falling back to None
            /// when all three lists are empty. A legacy template is run by hand, and by URL when allowed.
            /// </summary>
            public JobTemplate ToJobTemplate()
            {
                // Each legacy variable becomes a Text variable that is required exactly when its
                // value is null or empty, so {"a": "", "b": "x"} gives a required a and an
                // optional b with initial value x.
                return new JobTemplate
                {
                    Description = this.Description,
                    TemplateUsage = JobTemplateUsage.ManualTrigger | (this.AllowUrlTrigger ? JobTemplateUsage.ApiTrigger : 0),
                    JobConfiguration = new JobConfiguration
                    {
                        EnvironmentNames = this.EnvironmentNames.ToList(),
                        ServerNames = this.ServerNames.ToList(),
                        ServerRoleNames = this.RoleNames.ToList(),
                        ServerTargeting = this.ServerNames.Count > 0 ? JobServerTargeting.Specific : this.RoleNames.Count > 0 ? JobServerTargeting.RolesAndEnvironment : this.EnvironmentNames.Count > 0 ? JobServerTargeting.AllInEnvironment : JobServerTargeting.None,
                        ScriptId = RaftItemId.TryParse(RaftItemType.OtterScript, this.PlanName)
                    },
                    JobVariables = this.Variables.Select(v => new TemplateVariable
                    {
                        Name = v.Key,
                        Type = VariableTemplateType.Text,
                        Required = string.IsNullOrEmpty(v.Value),
                        InitialValue = v.Value
                    }).ToList()
                };
            }
        }
    }
    public sealed class JobTemplateValidationResult
    {
        /// <summary>
        /// Both sequences are copied into lists once, so Errors and Warnings stay fixed after
        /// construction; Valid needs no errors, ValidNoWarnings also needs no warnings.
        /// </summary>
        internal JobTemplateValidationResult(IEnumerable<string> errors, IEnumerable<string> warnings)
        {
            if (errors == null)
                throw new ArgumentNullException(nameof(errors));
            if (warnings == null)
                throw new ArgumentNullException(nameof(warnings));

            this.Errors = errors.ToList();
            this.Warnings = warnings.ToList();
        }

        public bool Valid => this.Errors.Count == 0;
        public bool ValidNoWarnings => this.Valid && this.Warnings.Count == 0;

        public IReadOnlyList<string> Errors { get; }
        public IReadOnlyList<string> Warnings { get; }
    }
    /// <summary>
    /// Acts as a two-field tagged union: data holds either the RaftItem2 or an error string, and
    /// jobTemplate holds either a JobTemplate or an error string; Exists, Valid and Error are read
    /// from the runtime types.
    /// </summary>
    public readonly struct JobTemplateLoadResults
    {
        private readonly object data;
        private readonly object jobTemplate;

        /// <summary>
        /// templateOrError may be a JobTemplate or an error string; unlike the other constructors,
        /// nothing here is null-checked.
        /// </summary>
        public JobTemplateLoadResults(RaftItemLoadResults loadResults, object templateOrError)
        {
            this.data = loadResults.Item;
            this.jobTemplate = templateOrError;
            this.JobTemplateId = loadResults.RaftItemId;
        }
        public JobTemplateLoadResults(RaftRepository2 raft, RaftItem2 raftItem, object templateOrError)
        {
            if (raft == null)
                throw new ArgumentNullException(nameof(raft));
            if (raftItem == null)
                throw new ArgumentNullException(nameof(raftItem));
            if (templateOrError == null)
                throw new ArgumentNullException(nameof(templateOrError));

            this.data = raftItem;
            this.jobTemplate = templateOrError;
            // The id is built from the item together with the repository's id and name.
            this.JobTemplateId = RaftItemId.FromRaftItem(raftItem, new RaftId(raft.RaftId, raft.RaftName));
        }
        public JobTemplateLoadResults(RaftItemId raftItemId, string loadError)
        {
            if (raftItemId == null)
                throw new ArgumentNullException(nameof(raftItemId));
            if (loadError == null)
                throw new ArgumentNullException(nameof(loadError));

            this.JobTemplateId = raftItemId;
            // The error is stored in data, so Item is null and Exists is false for this shape.
            this.data = loadError;
            this.jobTemplate = null;
        }

        public RaftItemId JobTemplateId { get; }
        public JobTemplate JobTemplate => this.jobTemplate as JobTemplate;
        public RaftItem2 Item => this.data as RaftItem2;

        public string Name => this.JobTemplateId.ItemName;
        public string ScopedName => this.JobTemplateId?.ToScopedString();
        /// <summary>
        /// data is checked first, then jobTemplate: a not-found result keeps its message in data,
        /// while a wrong-type result keeps it in jobTemplate next to the item.
        /// </summary>
        public string Error => this.data as string ?? this.jobTemplate as string;
        public bool Valid => this.jobTemplate is JobTemplate;
        public bool Exists => this.data is RaftItem2;

        /// <summary>
        /// With no item, the time is default(DateTimeOffset) and the user and version are null.
        /// </summary>
        public DateTimeOffset LastWriteTime => this.Item?.LastWriteTime ?? default;
        public string ModifiedByUser => this.Item?.ModifiedByUser;
        public string Version => this.Item?.ItemVersion;
    }

    internal sealed class RaftItemIdSerializer : JsonConverter, ICustomPersistentSerializer
    {
        /// <summary>
        /// Accepts any type, so the converter only works where the values are RaftItemId, because
        /// WriteJson casts to it.
        /// </summary>
        public override bool CanConvert(Type objectType) => true;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null gives null, any other non-string token throws, and strings go through
            // RaftItemId.TryParse.
            if (reader.TokenType == JsonToken.Null)
                return null;
            if (reader.TokenType != JsonToken.String)
                throw new InvalidOperationException($"Expected token {JsonToken.String}");

            return RaftItemId.TryParse((string)reader.Value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((RaftItemId)value).ToString());
        }

        /// <summary>
        /// The persistence XML uses the element's text and writes the same string form as JSON.
        /// </summary>
        object ICustomPersistentSerializer.Deserialize(System.Xml.Linq.XElement element) => RaftItemId.TryParse(element.Value);
        object ICustomPersistentSerializer.Serialize(object instance) => ((RaftItemId)instance).ToString();
    }
}

/*
 * Represents one Otter server as a persisted configuration that can be read from the Otter
 * database, compared with a template, and written back. FromOtter builds the actual state, filling
 * only the properties the template sets. CompareAsync treats the current instance as the template
 * and the argument as the actual state, and ServerCompare reports differences only for those
 * template properties. SetServer looks up any existing server and calls create-or-update, turning
 * role and environment names into ID lists and falling back to stored values where the
 * configuration leaves a property null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Inedo.Diagnostics;
using Inedo.Documentation;
using Privobex.Extensibility;
using Privobex.Extensibility.Configurations;
using Privobex.Extensibility.Operations;
using Privobex.Otter.Data;
using static Privobex.Otter.Data.DB.Outputs;
using Privobex.Otter.Data.Tables;
using Privobex.Otter.Extensibility.Agents;
using Privobex.Otter.Extensions.Agents.Local;
using Privobex.Otter.Extensions.Agents.Tcp;
using Inedo.Serialization;

namespace Privobex.Otter.Extensions.Configurations.Otter
{
    [Serializable]
    [DisplayName("Server")]
    [DefaultProperty(nameof(ServerName))]
    public sealed class ServerConfiguration : PersistedConfiguration, IExistential
    {
        /// <summary>
        /// Identifies the server; FromOtter copies it from the database row, or from the template
        /// when no row is found.
        /// </summary>
        [ConfigurationKey]
        [Required]
        [ScriptAlias("Name")]
        [DisplayName("Server name")]
        [Persistent]
        public string ServerName { get; set; }
        [ScriptAlias("Roles")]
        [DisplayName("Server roles")]
        [Description("A collection of role names that the server belongs to."
            + " Any roles specified must already exist within Otter or a warning will be issued at execution time.")]
        [Persistent]
        public IEnumerable<string> ServerRoles { get; set; }
        [ScriptAlias("Environments")]
        [Description("A collection of environment names that the server belongs to. "
            + "Any environments specified must already exist within Otter or a warning will be issued at execution time.")]
        [Persistent]
        public IEnumerable<string> Environments { get; set; }
        /// <summary>
        /// Although the declared default is "C", a null value in SetServer keeps the server's
        /// stored code, or uses "M" when the server is new.
        /// </summary>
        [ScriptAlias("RoutineExecutionType")]
        [DisplayName("Drift remediation")]
        [Description("The method that specifies the drift remediation. Valid values are E (automatically remediate),"
            + " C (report only), or N (do not collect). The default value is report only.")]
        [DefaultValue("C")]
        [Persistent]
        public string RoutineExecutionType { get; set; }
        [ScriptAlias("AgentConfigurationXml")]
        [DisplayName("Agent configuration (XML)")]
        [Description("The serialized agent configuration that will be used by this server.")]
        [Persistent]
        public string AgentConfigurationXml { get; set; }
        /// <summary>
        /// Starts as true. FromOtter sets it to false only when a template is given and no server
        /// row comes back.
        /// </summary>
        [ScriptAlias("Exists")]
        [Persistent]
        public bool Exists { get; set; } = true;

        /// <summary>
        /// The other configuration must be a ServerConfiguration, or the cast throws before any
        /// comparison runs.
        /// </summary>
        public override Task<ComparisonResult> CompareAsync(PersistedConfiguration other, IOperationCollectionContext context)
        {
            return Task.FromResult(new ComparisonResult(ServerCompare(this, (ServerConfiguration)other)));
        }

        /// <summary>
        /// Without a template, only ServerName is set, and it is null when no row exists. With a
        /// template, each optional property is read only if the template sets it, so unset
        /// properties stay null and ServerCompare skips them.
        /// </summary>
        public static ServerConfiguration FromOtter(ILogSink logger, Servers_GetServer serverInfo, ServerConfiguration template = null)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));
            if (serverInfo == null) throw new ArgumentNullException(nameof(serverInfo));

            // An empty result leaves server null, which drives the Exists = false branch below.
            var server = serverInfo.Servers_Extended.FirstOrDefault();
            var config = new ServerConfiguration
            {
                ServerName = server?.Server_Name
            };

            if (template == null)
                return config;

            if (server == null)
                return new ServerConfiguration
                {
                    ServerName = template.ServerName,
                    Exists = false
                };

            // Select is deferred, so the name lists are built from serverInfo each time the result
            // is enumerated.
            if (template.ServerRoles != null) config.ServerRoles = serverInfo.ServerRoleServers_Extended.Select(r => (string)r.ServerRole_Name);
            if (template.Environments != null) config.Environments = serverInfo.Environments_Slim.Select(e => (string)e.Environment_Name);
            if (template.RoutineExecutionType != null) config.RoutineExecutionType = server.RoutineConfigurationUsage_Code;
            if (template.AgentConfigurationXml != null) config.AgentConfigurationXml = server.Agent_Configuration;

            return config;
        }

        /// <summary>
        /// Reads the current row first so that null configuration values can fall back to stored
        /// ones. The agent XML is always rewritten from the resolved agent instance.
        /// </summary>
        public static void SetServer(ILogSink logger, ServerConfiguration config)
        {
            var server = DB.Servers_GetServer(Server_Name: config.ServerName).Servers_Extended.FirstOrDefault();

            DB.Servers_CreateOrUpdateServer(
                Server_Name: config.ServerName,
                RoutineConfigurationUsage_Code: config.RoutineExecutionType ?? server?.RoutineConfigurationUsage_Code ?? "M",
                ServerRoleIds_Csv: GetIdCsv(logger, config.ServerRoles, () => DB.ServerRoles_GetServerRolesSlim(), r => r.ServerRole_Name, r => r.ServerRole_Id, "server roles"),
                EnvironmentIds_Csv: GetIdCsv(logger, config.Environments, () => DB.Environments_GetEnvironments(), r => r.Environment_Name, r => r.Environment_Id, "environments"),
                Agent_Configuration: Persistence.SerializeToPersistedObjectXml(GetAgentInstance(logger, config, server)),
                Server_Id: server?.Server_Id
            );
        }

        /// <summary>
        /// If both sides are absent, nothing is yielded. If only one side exists, the single Exists
        /// difference is yielded and the property checks are skipped.
        /// </summary>
        private static IEnumerable<Difference> ServerCompare(ServerConfiguration template, ServerConfiguration actual)
        {
            if (!template.Exists && !actual.Exists)
                yield break;

            if (template.Exists != actual.Exists)
            {
                yield return new Difference(nameof(Exists), template.Exists, actual.Exists);
                yield break;
            }

            if (template.AgentConfigurationXml != null && !XmlEquals(template.AgentConfigurationXml, actual.AgentConfigurationXml))
            {
                yield return new Difference(nameof(AgentConfigurationXml), template.AgentConfigurationXml, actual.AgentConfigurationXml);
            }

            // Uses ordinal, case-sensitive equality, so "C" and "c" count as different.
            if (template.RoutineExecutionType != null && template.RoutineExecutionType != actual.RoutineExecutionType)
            {
                yield return new Difference(nameof(RoutineExecutionType), template.RoutineExecutionType, actual.RoutineExecutionType);
            }

            // Order, duplicates and case are ignored. For example, ["Web","web","DB"] equals
            // ["db","WEB"].
            if (template.ServerRoles != null && !SetEquals(template.ServerRoles, actual.ServerRoles))
            {
                yield return new Difference(nameof(ServerRoles), template.ServerRoles, actual.ServerRoles);
            }

            if (template.Environments != null && !SetEquals(template.Environments, actual.Environments))
            {
                yield return new Difference(nameof(Environments), template.Environments, actual.Environments);
            }
        }

        private static bool SetEquals(IEnumerable<string> x, IEnumerable<string> y) => x.ToHashSet(StringComparer.OrdinalIgnoreCase).SetEquals(y);
        /// <summary>
        /// Both strings are parsed and reprinted without formatting, so differences only in
        /// indentation between elements are ignored. The final comparison also ignores case in
        /// element names and values.
        /// </summary>
        private static bool XmlEquals(string x, string y)
        {
            var parsedX = XDocument.Parse(x);
            var parsedY = XDocument.Parse(y);

            return string.Equals(parsedX.ToString(SaveOptions.DisableFormatting), parsedY.ToString(SaveOptions.DisableFormatting), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns null when the template list is null. Otherwise it maps names to IDs
        /// case-insensitively, warns about names that are not found, and joins the IDs it did find.
        /// Example: if the database has A=3 and B=7, then ["a","X","b"] logs X and returns "3,7".
        /// </summary>
        private static string GetIdCsv<T>(ILogSink logger, IEnumerable<string> templateItems, Func<IList<T>> getItems, Func<T, string> getItemName, Func<T, int> getItemId, string itemName)
        {
            if (templateItems == null)
                return null;

            var allItems = getItems();
            // ToDictionary throws if two items share a name under case-insensitive comparison.
            var idsByName = allItems.ToDictionary(getItemName, getItemId, StringComparer.OrdinalIgnoreCase);

            // Unmatched names get the default ID 0, which marks them as undefined below. This
            // query is deferred and is evaluated again by each later Where.
            var result = templateItems.Select(s => new { Name = s, Id = idsByName.GetValueOrDefault(s) });

            var undefinedItems = result.Where(r => r.Id == 0);
            if (undefinedItems.Any())
                logger.LogWarning($"The following {itemName} specified in the Ensure-Server operation will not be assigned to the server because they are not defined within Otter: " + string.Join(",", undefinedItems.Select(n => n.Name)));

            return string.Join(",", result.Where(r => r.Id != 0).Select(r => r.Id));
        }

        /// <summary>
        /// Prefers the template XML over the stored XML. Null, empty or undeserializable XML all
        /// end in a LocalAgent; a parse failure also logs an error first.
        /// </summary>
        private static OtterAgent GetAgentInstance(ILogSink logger, ServerConfiguration config, Servers_Extended server)
        {
            var xml = config.AgentConfigurationXml ?? server?.Agent_Configuration;

            if (!string.IsNullOrEmpty(xml))
            {
                try
                {
                    return Persistence.DeserializeFromPersistedObjectXml<OtterAgent>(xml, throwOnError: true);
                }
                catch
                {
                    // Serialized only so the error message can show what a valid TCP agent
                    // configuration looks like.
                    var example = Persistence.SerializeToPersistedObjectXml(new TcpAgent { HostName = "example.local", Port = 123 });
                    logger.LogError($"The template value for AgentConfigurationXml ({xml}) is not a valid agent configuration. A valid example TCP Agent configuration is: " + example);
                }
            }

            logger.LogDebug("AgentConfigurationXml could not be resolved to any agent type, a LocalAgent will be used.");

            return new LocalAgent();
        }
    }
}

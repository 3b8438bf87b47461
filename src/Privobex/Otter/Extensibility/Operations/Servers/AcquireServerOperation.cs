/*
 * Defines a plan operation that takes a server from the pool tied to a server role and passes the
 * chosen name back to the plan. The shared ResourcePoolManager instance does the acquisition,
 * waiting asynchronously. When Verbose is on, it logs the pool's acquisitions before and after the
 * call so the change can be compared. The acquired name is written to the ServerName output
 * property, which the example then uses as the target of a server block.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Inedo.Diagnostics;
using Inedo.Documentation;
using Privobex.Extensibility;
using Privobex.Extensibility.Operations;
using Privobex.Otter.Execution.ResourcePools;
using Privobex.Web;

namespace Privobex.Otter.Extensibility.Operations.Servers
{
    [DisplayName("Acquire Server")]
    [Description("Acquires a server from a resource pool defined by a server role.")]
    [ScriptAlias("Acquire-Server")]
    [Tag("servers")]
    [Example(@"
# acquires a server associated with the build-servers role
Acquire-Server( 
   Role: build-servers,
   ServerName => $AcquiredServerName
);

for server $AcquiredServerName
{
    Log-Information Acquired server: $ServerName;
}
")]
    public sealed class AcquireServerOperation : ExecuteOperation
    {
        [ScriptAlias("Role")]
        [DisplayName("Server role")]
        [SuggestableValue(typeof(ServerRoleNameSuggestionProvider))]
        [Description("A server role that defines the list of servers to be used as the source of the pool.")]
        public string Role { get; set; }

        [Output]
        [ScriptAlias("ServerName")]
        [DisplayName("Server name output")]
        [DefaultValue("$AcquiredServerName")]
        public string ServerName { get; set; }

        [Category("Advanced")]
        [ScriptAlias("Verbose")]
        [DisplayName("Log verbose")]
        public bool LogVerbose { get; set; }

        /// <summary>
        /// Runs the acquisition and then copies the acquired server's name into the ServerName
        /// output.
        /// </summary>
        public override async Task ExecuteAsync(IOperationExecutionContext context)
        {
            this.LogInformation("Acquiring server...");

            // Logs the pool's current acquisitions so they can be compared with the list logged
            // after acquisition.
            if (this.LogVerbose)
            {
                this.LogDebug("Before acquisition...");
                ResourcePoolManager.Instance.LogAcquisitions(this);
            }

            // Waits until the pool manager returns a server for the role.
            var server = await ResourcePoolManager.Instance.AcquireServerAsync(this.Role, context).ConfigureAwait(false);

            if (this.LogVerbose)
            {
                this.LogDebug("After acquisition...");
                ResourcePoolManager.Instance.LogAcquisitions(this);
            }

            // Logs whatever ServerName holds at this point, before it is replaced by the acquired
            // name on the next line.
            this.LogDebug("Setting " + this.ServerName + " output variable...");
            // Writing to the output property is how the acquired name reaches the plan's variable,
            // which is $AcquiredServerName by default.
            this.ServerName = server.Name;

            this.LogInformation("Server '" + server.Name + "' acquired.");
        }

        /// <summary>
        /// Builds the short and long text shown for this operation, using the configured role as
        /// the highlighted value.
        /// </summary>
        protected override ExtendedRichDescription GetDescription(IOperationConfiguration config)
        {
            var shortDescription = new RichDescription("Acquire Server");
            var longDescription = new RichDescription(
                "from ", new Hilite(config[nameof(this.Role)])
            );

            return new ExtendedRichDescription(shortDescription, longDescription);
        }
    }
}

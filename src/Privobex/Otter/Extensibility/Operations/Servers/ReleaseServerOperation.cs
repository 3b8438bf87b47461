/*
 * Defines a plan operation that hands a previously acquired server back to its role's pool through
 * the shared ResourcePoolManager. The role may be left empty, and the editor shows "global" as its
 * placeholder. With Verbose on, the pool's acquisitions are logged before and after the release.
 */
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
    [DisplayName("Release Server")]
    [Description("Releases a server from a resource pool if acquired previously in the execution.")]
    [DefaultProperty(nameof(ServerName))]
    [ScriptAlias("Release-Server")]
    [Tag("servers")]
    [Example(@"
# releases a server acquired earlier in a plan
Acquire-Server( 
   Role: build-servers,
   ServerName => $AcquiredServerName
);

# ...

Release-Server( 
   Role: build-servers,
   Server: $AcquiredServerName
);
")]
    public sealed class ReleaseServerOperation : ExecuteOperation
    {
        [Required]
        [ScriptAlias("Server")]
        [DisplayName("Server name")]
        public string ServerName { get; set; }

        [ScriptAlias("Role")]
        [DisplayName("Server role")]
        [SuggestableValue(typeof(ServerRoleNameSuggestionProvider))]
        [PlaceholderText("global")]
        public string RoleName { get; set; }

        [Category("Advanced")]
        [ScriptAlias("Verbose")]
        [DisplayName("Log verbose")]
        public bool LogVerbose { get; set; }

        /// <summary>
        /// Runs synchronously and returns a completed task.
        /// </summary>
        public override Task ExecuteAsync(IOperationExecutionContext context)
        {
            this.LogInformation("Releasing server '" + this.ServerName + "'...");

            if (this.LogVerbose)
            {
                this.LogDebug("Before release...");
                ResourcePoolManager.Instance.LogAcquisitions(this);
            }
            
            // Only ServerReleaseException is caught and logged as an error; execution then
            // continues, and "Server released." is still logged. Any other exception propagates.
            try
            {
                ResourcePoolManager.Instance.ReleaseServer(this.ServerName, this.RoleName, context);
            }
            catch (ServerReleaseException ex)
            {
                this.LogError(ex.Message);
            }
            finally
            {
                // The finally block means the after-release listing is also logged when an
                // exception other than ServerReleaseException escapes.
                if (this.LogVerbose)
                {
                    this.LogDebug("After release...");
                    ResourcePoolManager.Instance.LogAcquisitions(this);
                }
            }

            this.LogInformation("Server released.");

            return PrivobexLib.NullTask;
        }

        /// <summary>
        /// Builds the text shown for this operation, using the configured server name as the
        /// highlighted value.
        /// </summary>
        protected override ExtendedRichDescription GetDescription(IOperationConfiguration config)
        {
            return new ExtendedRichDescription(
                new RichDescription(
                    "Release Server ",
                    new Hilite(config[nameof(this.ServerName)])
                )
            );
        }
    }
}

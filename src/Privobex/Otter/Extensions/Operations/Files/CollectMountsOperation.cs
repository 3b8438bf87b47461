/*
 * Defines a collect operation that reports the drives on the machine where its collection method
 * runs. It lists the drives, keeps the ready ones, converts each to a MountConfiguration and
 * returns them wrapped in one MultiConfiguration.
 */
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Inedo.Documentation;
using Privobex.Extensibility;
using Privobex.Extensibility.Operations;
using Privobex.Otter.Extensions.Configurations;
using Privobex.Otter.Extensions.Configurations.Files;

namespace Privobex.Otter.Extensions.Operations.Files
{
    [DisplayName("Collect Mounts")]
    [Description("Collects the mounts on a server.")]
    [ScriptAlias("Collect-Mounts")]
    [Tag("Files")]
    [ScriptNamespace("Files", PreferUnqualified = true)]
    [Undisclosed]
    public sealed class CollectMountsOperation : RemoteCollectOperation<MultiConfiguration<MountConfiguration>>
    {
        protected override ExtendedRichDescription GetDescription(IOperationConfiguration config)
        {
            return new ExtendedRichDescription(
                new RichDescription("Collect mounts")
            );
        }
        /// <summary>
        /// The work is synchronous, so the result is wrapped with Task.FromResult. Not-ready
        /// drives, such as an empty optical drive, are skipped because reading their sizes or label
        /// would throw.
        /// </summary>
        protected override Task<MultiConfiguration<MountConfiguration>> RemoteCollectConfigAsync(IRemoteOperationExecutionContext context)
        {
            return Task.FromResult((new MultiConfiguration<MountConfiguration>(DriveInfo.GetDrives().Where(d => d.IsReady).Select(MountConfiguration.FromDriveInfo))));
        }
    }
}

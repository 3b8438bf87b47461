/*
 * Represents one drive or mount as a persisted configuration: its name, volume label, free space,
 * total size and whether it should exist. FromDriveInfo builds a filled-in instance from a
 * System.IO.DriveInfo, reading each property once when called. Name is the only member marked as
 * the configuration key.
 */
using System;
using System.ComponentModel;
using Privobex.Extensibility.Configurations;
using Inedo.Serialization;
using Privobex.Extensibility;

namespace Privobex.Otter.Extensions.Configurations.Files
{
    [DisplayName("Mount")]
    [Serializable]
    public sealed class MountConfiguration : PersistedConfiguration, IExistential
    {
        /// <summary>
        /// Only property marked ConfigurationKey; for DriveInfo input this is the drive's root
        /// name, such as "C:\".
        /// </summary>
        [Persistent]
        [ConfigurationKey]
        [ScriptAlias("Name")]
        [Description("The name of the drive or mount, such as \"C:\\\".")]
        public string Name { get; set; }
        
        [Persistent]
        [ScriptAlias("Label")]
        [Description("The volume label for the drive or mount.")]
        public string Label { get; set; }
        
        /// <summary>
        /// Unlike the other persisted values, this one has no script alias or description and
        /// carries IgnoreConfigurationDrift.
        /// </summary>
        [Persistent]
        [IgnoreConfigurationDrift]
        public long AvailableFreeSpace { get; set; }
        
        [Persistent]
        [ScriptAlias("Size")]
        [Description("The total size of the drive or mount in bytes.")]
        public long TotalSize { get; set; }
        
        /// <summary>
        /// Defaults to true, so an instance built without setting it describes a mount that exists.
        /// </summary>
        [Persistent]
        [ScriptAlias("Exists")]
        [Description("Determines whether the configuration described by the ensuring operation should exist on the server. The default value is true. Ensuring operations with this value set to false will cause the object to be removed from the server.")]
        public bool Exists { get; set; } = true;

        /// <summary>
        /// The DriveInfo properties read here throw IOException when the drive is not ready, so
        /// callers should pass only ready drives.
        /// </summary>
        public static MountConfiguration FromDriveInfo(System.IO.DriveInfo drive)
        {
            return new MountConfiguration
            {
                Name = drive.Name,
                Label = drive.VolumeLabel,
                AvailableFreeSpace = drive.AvailableFreeSpace,
                TotalSize = drive.TotalSize,
                Exists = true
            };
        }
    }
}

/*
 * Records this machine as a cluster node. InitializeCurrent builds one snapshot and publishes it
 * as Current; the snapshot includes a fixed byte sequence protected both by serializer encryption
 * and by the ASP.NET machine key. GetOrUpdateId serializes Current, writes it to the database
 * under the node name and caches the returned id. On any instance, the two validity properties
 * report whether this process's keys turn the stored values back into those bytes.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Web.Security;
using Privobex;
using Inedo.Diagnostics;
using Privobex.Otter.Data;
using Inedo.Serialization;

namespace Privobex.Otter.ClusterManagement
{
    public sealed class ClusterNodeConfiguration
    {
        /// <summary>
        /// Fixed sentinel that is written through both protections and compared during validation.
        /// Because it is a private static readonly array, it is also the lock object for
        /// InitializeCurrent.
        /// </summary>
        private static readonly byte[] magicValue = { 0xFE, 0xCE, 0x05, 0x10, 0x00 };
        private static readonly Lazy<string> nodeName = new Lazy<string>(GetNodeName);
        /// <summary>
        /// Evaluated at most once per instance, so reading a validity property before the persisted
        /// values are assigned caches false.
        /// </summary>
        private readonly Lazy<bool> aesEncryptedValid;
        private readonly Lazy<bool> machineProtectedValid;
        /// <summary>
        /// Id from the last successful registration, returned when a call does not register; it is
        /// 0 until one succeeds.
        /// </summary>
        private static int dbId;
        private static long lastRegistration;

        public ClusterNodeConfiguration()
        {
            this.aesEncryptedValid = new Lazy<bool>(this.GetAesEncryptedValid);
            this.machineProtectedValid = new Lazy<bool>(this.GetMachineProtectedValid);
        }

        public static ClusterNodeConfiguration Current { get; private set; }

        [Persistent]
        public string[] IpAddresses { get; set; }
        [Persistent]
        public string DnsHostName { get; set; }
        [Persistent]
        public string ApplicationVersion { get; set; }
        [Persistent]
        public string AesEncryptedValue { get; set; }
        [Persistent]
        public byte[] MachineProtectedValue { get; set; }
        [Persistent]
        public string Platform { get; set; }
        [Persistent]
        public string WebSiteName { get; private set; }
        [Persistent]
        public InstalledExtension[] InstalledExtensions { get; set; }

        public bool AesEncryptedValid => this.aesEncryptedValid.Value;
        public bool MachineProtectedValid => this.machineProtectedValid.Value;

        public static async System.Threading.Tasks.ValueTask<int?> GetOrUpdateId(string nodeTypeCode)
        {
            bool updateRequired = false;
            var now = DateTime.UtcNow;
            // The compare-exchange succeeds only if no other thread changed lastRegistration since
            // it was read. The winning call then stamps the current time and registers, while a
            // call that lost the race returns the cached dbId.
            long lastReg = System.Threading.Interlocked.Read(ref lastRegistration);
            if (System.Threading.Interlocked.CompareExchange(ref lastRegistration, now.AddMinutes(-5).Ticks, lastReg) == lastReg)
            {
                updateRequired = true;
                lastRegistration = now.Ticks;
            }

            if (updateRequired)
            {
                try
                {
                    // On any failure the warning is logged and null is returned, and dbId keeps
                    // its previous value because the assignment never runs.
                    return dbId = (await DB.ClusterNodes_CreateOrUpdateAsync(nodeName.Value, nodeTypeCode, Persistence.SerializeToPersistedObjectXml(ClusterNodeConfiguration.Current)).ConfigureAwait(false)).Value;
                }
                catch (Exception ex)
                {
                    Logger.Log(MessageLevel.Warning, $"Failed to record node status: {ex.Message}", "Cluster Nodes", ex.ToString(), ex);
                    return null;
                }
            }

            return dbId;
        }
        public static void InitializeCurrent()
        {
            lock (magicValue)
            {
                if (Current != null)
                    return;

                var config = new ClusterNodeConfiguration();

                config.IpAddresses = Dns.GetHostAddresses(Dns.GetHostName()).Select(i => i.ToString()).ToArray();
                config.DnsHostName = Dns.GetHostName();
                config.MachineProtectedValue = MachineKey.Protect(magicValue);
                config.ApplicationVersion = PrivobexLib.ApplicationVersion.ToString();
                config.AesEncryptedValue = Persistence.SerializeToPersistedObjectXml(new EncryptedValue { Value = magicValue });
                config.Platform = Environment.OSVersion.ToString();
                // LoadError stays null for a loaded extension. Otherwise it holds the first load
                // exception's message, or "unspecified error" when that list is empty.
                config.InstalledExtensions = ExtensionsManager.GetExtensions().Select(e => new InstalledExtension { Name = e.Name, Version = e.Version.ToString(), LoadError = e.LoadResult.Loaded ? null : e.LoadResult.LoadExceptions.FirstOrDefault()?.Message ?? "unspecified error" }).ToArray();

                // Assigned only after every field is filled, so an exception during setup leaves
                // Current null and a later call can try again.
                Current = config;
            }
        }
        private static string GetNodeName()
        {
            // The OTTER_NODE_NAME environment variable, when present, takes precedence over the
            // machine name; the lazy field reads it once per process.
            return Environment.GetEnvironmentVariable("OTTER_NODE_NAME") ?? Environment.MachineName;
        }
        private bool GetAesEncryptedValid()
        {
            if (this.AesEncryptedValue == null)
                return false;

            try
            {
                // A missing value, a failed deserialization or decryption, or a different byte
                // sequence all give false.
                return AH.Equals(magicValue, ((EncryptedValue)Persistence.DeserializeFromPersistedObjectXml(this.AesEncryptedValue)).Value);
            }
            catch
            {
                return false;
            }
        }
        private bool GetMachineProtectedValid()
        {
            if (this.MachineProtectedValue == null)
                return false;

            try
            {
                return AH.Equals(magicValue, MachineKey.Unprotect(this.MachineProtectedValue));
            }
            catch
            {
                return false;
            }
        }
    }

    public sealed class EncryptedValue
    {
        [Persistent(Encrypted = true)]
        public byte[] Value { get; set; }
    }
    public sealed class InstalledExtension
    {
        [Persistent]
        public string Name { get; set; }
        [Persistent]
        public string Version { get; set; }
        [Persistent]
        public string LoadError { get; set; }
    }
}

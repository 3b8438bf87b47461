using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Web.UI;

namespace Privobex.Web.ClientResources
{
    /// <summary>
    /// The embedded-file part of a client resource: a relative path inside an assembly, served
    /// under "&lt;BaseResourceUrl&gt;&lt;assembly name&gt;/&lt;path&gt;"; a file on disk at that URL (or
    /// its ".gz" twin) takes precedence over the embedded one.
    /// </summary>
    public partial class ClientResource
    {
        private readonly Assembly assembly;
        private readonly string assemblyName;

        public ClientResource(Assembly embeddedIn, string relativePath, params IClientResource[] dependencies)
            : this()
        {
            if (embeddedIn == null)
                throw new ArgumentNullException(nameof(embeddedIn));
            if (string.IsNullOrEmpty(relativePath))
                throw new ArgumentNullException(nameof(relativePath));

            this.assembly = embeddedIn;
            this.assemblyName = embeddedIn.GetName().Name;
            this.ResourcePath = relativePath;
            foreach (var dependency in dependencies ?? new IClientResource[0])
                this.Dependencies.Add(dependency);
        }
        public ClientResource(string assemblyName, string path)
            : this()
        {
            if (string.IsNullOrEmpty(assemblyName))
                throw new ArgumentNullException(nameof(assemblyName));
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            this.assemblyName = assemblyName;
            this.ResourcePath = path;
        }

        /// <summary>
        /// Gets the URL of the resource without query string: an absolute path stays as it is, a
        /// path in an assembly gets the assembly name in front, and the manager adds its base URL
        /// to relative ones.
        /// </summary>
        public string ResourceUrl
        {
            get
            {
                if (this.ResourcePath == null || this.ResourcePath.StartsWith("/") || this.assemblyName == null)
                    return this.ResourcePath;
                return this.assemblyName + "/" + this.ResourcePath;
            }
        }

        /// <summary>
        /// Opens the resource's content (decompressed when only a ".gz" copy exists).
        /// </summary>
        public Stream GetResource(ClientResourceManager resourceManager)
        {
            var found = this.Find(resourceManager);
            if (found.Open == null)
                throw new FileNotFoundException($"Resource {this.ResourcePath} does not exist on disk {found.DiskPath} or in assembly {this.assemblyName}.");

            var stream = found.Open();
            return found.Compressed ? new GZipStream(stream, CompressionMode.Decompress) : stream;
        }
        public Stream Open(ClientResourceManager resourceManager) => this.GetResource(resourceManager);

        public ClientResourceInfo GetResourceInfo(ClientResourceManager resourceManager)
        {
            var found = this.Find(resourceManager);
            return new ClientResourceInfo(found.Open != null, found.DiskPath, found.LastModified, found.Compressed, found.Length);
        }

        /// <summary>
        /// Copies the gzip bytes as stored; only valid when GetResourceInfo says IsCompressed.
        /// </summary>
        public void WriteResourceCompressed(Stream output, ClientResourceManager resourceManager)
        {
            var found = this.Find(resourceManager);
            if (found.Open == null || !found.Compressed)
                throw new InvalidOperationException($"Resource {this.ResourcePath} has no compressed copy.");

            using (var stream = found.Open())
                stream.CopyTo(output);
        }

        /// <summary>
        /// Writes the tag that links the resource; a plain resource is only fetched, not linked.
        /// </summary>
        protected virtual void WriteHtml(HtmlTextWriter writer, ClientResourceManager resourceManager)
        {
        }

        private struct Location
        {
            public Func<Stream> Open;
            public string DiskPath;
            public bool Compressed;
            public DateTime LastModified;
            public long Length;
        }

        private Location Find(ClientResourceManager resourceManager)
        {
            var url = this.ResourceUrl;
            if (!url.StartsWith("/"))
                url = (resourceManager?.BaseResourceUrl ?? "/") + url;

            var result = new Location();
            var diskPath = resourceManager?.MapDiskPath?.Invoke(url);
            result.DiskPath = diskPath;
            if (!string.IsNullOrEmpty(diskPath))
            {
                foreach (var compressed in new[] { false, true })
                {
                    var file = new FileInfo(compressed ? diskPath + ".gz" : diskPath);
                    if (file.Exists)
                    {
                        result.Open = () => file.OpenRead();
                        result.Compressed = compressed;
                        result.LastModified = TruncateToSeconds(file.LastWriteTime);
                        result.Length = file.Length;
                        return result;
                    }
                }
            }

            var asm = this.assembly ?? FindAssembly(this.assemblyName);
            if (asm != null)
            {
                foreach (var compressed in new[] { false, true })
                {
                    var name = FindManifestName(asm, compressed ? this.ResourcePath + ".gz" : this.ResourcePath);
                    if (name != null)
                    {
                        result.Open = () => asm.GetManifestResourceStream(name);
                        result.Compressed = compressed;
                        result.LastModified = string.IsNullOrEmpty(asm.Location) ? DateTime.Now : TruncateToSeconds(File.GetLastWriteTime(asm.Location));
                        using (var s = asm.GetManifestResourceStream(name))
                            result.Length = s.Length;
                        return result;
                    }
                }
            }

            return result;
        }

        private static DateTime TruncateToSeconds(DateTime d) => new DateTime(d.Ticks - d.Ticks % TimeSpan.TicksPerSecond, d.Kind);

        private static Assembly FindAssembly(string name)
        {
            if (name == null)
                return null;

            var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
            if (loaded != null)
                return loaded;

            try
            {
                return Assembly.Load(new AssemblyName(name));
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the manifest name for a relative path, whatever separator the build used in it
        /// ("a/b.js", "a\b.js" or "Root.a.b.js").
        /// </summary>
        private static string FindManifestName(Assembly asm, string path)
        {
            var wanted = Normalize(path.TrimStart('/'));
            return asm.GetManifestResourceNames().FirstOrDefault(n =>
            {
                var name = Normalize(n);
                return string.Equals(name, wanted, StringComparison.OrdinalIgnoreCase)
                    || name.EndsWith("." + wanted, StringComparison.OrdinalIgnoreCase);
            });
        }
        private static string Normalize(string s) => s.Replace('\\', '.').Replace('/', '.');
    }

    /// <summary>
    /// What a lookup of a <see cref="ClientResource"/> found.
    /// </summary>
    public sealed class ClientResourceInfo
    {
        public ClientResourceInfo(bool exists, string mappedDiskPath, DateTime lastModified, bool isCompressed, long contentLength)
        {
            this.Exists = exists;
            this.MappedDiskPath = mappedDiskPath;
            this.LastModified = lastModified;
            this.IsCompressed = isCompressed;
            this.ContentLength = contentLength;
        }

        public bool Exists { get; }
        public string MappedDiskPath { get; }
        public DateTime LastModified { get; }
        public bool IsCompressed { get; }
        public long ContentLength { get; }
    }

    public static class ClientResourceControlExtensions
    {
        /// <summary>
        /// Includes the resource in the page that holds the control, if that page is a resource host.
        /// </summary>
        public static void IncludeClientResourceInPage(this Control control, IClientResource resource)
        {
            (control?.Page as IClientResourceHost)?.IncludeClientResource(resource);
        }
    }
}

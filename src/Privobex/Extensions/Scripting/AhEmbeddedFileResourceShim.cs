/*
 * Serves an image from the scripting resources folder as a file resource. It opens the image
 * through a client resource manager, built lazily, that maps virtual paths using the current HTTP
 * context. Size and modification time are each computed once, on first access. Size comes from
 * opening the resource and reading its stream length. Modification time comes from the containing
 * assembly file's write time rather than the image's.
 */
using System;
using System.IO;
using Privobex.Extensibility;
using Privobex.Web;
using Privobex.Web.ClientResources;

namespace Privobex.Extensions.Scripting
{
    public class AhEmbeddedFileResourceShim : FileResource
    {
        private readonly Lazy<long> size;
        private readonly Lazy<DateTimeOffset> modified;
        private readonly Lazy<ClientResourceManager> clientResourceManager;
        public ClientResource Resource { get; }

        public AhEmbeddedFileResourceShim(string resourceName, string contentType)
        {
            this.Resource = new ClientResource("Otter.WebApplication", "/resources/images/scripting/" + resourceName);
            this.size = new Lazy<long>(this.GetSize);
            this.modified = new Lazy<DateTimeOffset>(this.GetModified);
            this.clientResourceManager = new Lazy<ClientResourceManager>(
                () => new ClientResourceManager("/resources", path => InedoHttpContext.Current?.Server.MapPath(path)));
            this.ContentType = contentType;
        }

        public override string ContentType { get; }
        public override long Size => this.size.Value;
        public override DateTimeOffset? Modified => this.modified.Value;

        public override Stream OpenRead()
        {
            return this.Resource.Open(this.clientResourceManager.Value);
        }

        private long GetSize()
        {
            using (var stream = this.OpenRead())
            {
                return stream.Length;
            }
        }

        private DateTimeOffset GetModified()
        {
            // The UTC DateTime is converted implicitly to DateTimeOffset.
            return File.GetLastWriteTimeUtc(typeof(AhEmbeddedFileResourceShim).Assembly.Location);
        }
    }
}

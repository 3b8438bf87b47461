/*
 * Serves one embedded or disk-mapped client resource for the current request URL. GetHttpHandler
 * strips a fixed prefix from the request path and resolves the rest through ClientResource and a
 * ClientResourceManager. A missing resource either returns null or throws a 404. Otherwise it
 * returns a DelegatingHttpHandler whose closure captures the entry, resource and manager from that
 * lookup, so ProcessRequest writes the response from the same lookup. ProcessRequest writes the
 * response either compressed or as a plain stream copy.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Privobex.Web.ClientResources;
using System.Reflection;

namespace Privobex.Web.Handlers
{
    public sealed class ClientResourceHandler : Handler
    {
        private Assembly resourceAssembly;
        private string baseResourceUrl;
        private int trimLength;
        private bool doNotThrow404;

        /// <summary>
        /// Chains with a null base URL, so the base becomes "/" and nothing is trimmed from the
        /// path. Only this overload sets doNotThrow404; the other one leaves it false.
        /// </summary>
        public ClientResourceHandler(Assembly embeddedIn, bool doNotThrow404)
            : this(embeddedIn, null)
        {
            this.doNotThrow404 = doNotThrow404;
        }
        public ClientResourceHandler(Assembly embeddedIn, string baseResourceUrl)
        {
            if (embeddedIn == null)
                throw new ArgumentNullException("embeddedIn");

            resourceAssembly = embeddedIn;
            if (baseResourceUrl == null)
            {
                this.baseResourceUrl = "/";
                this.trimLength = 0;
            }
            else
            {
                this.baseResourceUrl = baseResourceUrl;
                // The prefix is the trimmed base URL plus the assembly name. For example, base
                // "/res/" and assembly "Foo" give "/res/Foo/", length 9, so the path
                // "/res/Foo/js/a.js" becomes "js/a.js".
                this.trimLength = string.Format("/{0}/{1}/", this.baseResourceUrl.Trim('/'), resourceAssembly.GetName().Name).Length;
            }
        }

        public override IHttpHandler GetHttpHandler(GetHandlerParams args)
        {
            var ctx = args.Context;
            // A path shorter than trimLength makes Substring throw ArgumentOutOfRangeException.
            var resourceUrl = ctx.Request.Url.AbsolutePath.Substring(trimLength);
            var resource = new ClientResource(resourceAssembly, resourceUrl);
            var resourceManager = new ClientResourceManager(baseResourceUrl, ctx.Server.MapPath);
            var entry = resource.GetResourceInfo(resourceManager);
            if (!entry.Exists)
            {
                if (doNotThrow404)
                    return null;

                var err = string.Format("Resource {0} does not exist on disk {1} or in assembly {2}",
                    resourceUrl, entry.MappedDiskPath, resourceAssembly.GetName().Name);
                throw new HttpException(404, err);
            }

            // The handler is not reusable. The license flag is passed explicitly as false, so
            // LicenseRequired never inspects attributes of the lambda's method.
            return new DelegatingHttpHandler(
                requestContext => ProcessRequest(requestContext, entry, resource, resourceManager),
                false,
                false
            );
        }

        private static void ProcessRequest(HttpContext context, ClientResourceInfo entry, ClientResource resource, ClientResourceManager resourceManager)
        {
            // When EnableCaching returns true, nothing further is written to the response.
            if (context.EnableCaching(entry.LastModified))
                return;

            // The compressed form is sent only when the client supports it and the entry is stored
            // compressed.
            var isCompressedResource = context.CompressionSupported() && entry.IsCompressed;

            context.Response.WriteCacheHeaders(resource.ResourcePath, entry.LastModified, isCompressedResource);
            // Output is not buffered, so content goes out as it is copied.
            context.Response.BufferOutput = false;

            if (isCompressedResource)
            {
                // For compressed output, the length comes from the entry, not from a stream.
                context.Response.AppendHeader("Content-Length", entry.ContentLength.ToString());
                resource.WriteResourceCompressed(context.Response.OutputStream, resourceManager);
            }
            else
            {
                using (var resourceStream = resource.GetResource(resourceManager))
                {
                    // A non-seekable stream has no usable Length, so no Content-Length header is
                    // sent.
                    if(resourceStream.CanSeek)
                        context.Response.AppendHeader("Content-Length", resourceStream.Length.ToString());

                    resourceStream.CopyTo(context.Response.OutputStream);
                }
            }
        }
    }
}

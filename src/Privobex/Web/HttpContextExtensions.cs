using System;
using System.Globalization;
using System.Web;

namespace Privobex.Web
{
    /// <summary>
    /// Provides extension methods on <see cref="HttpContext"/>.
    /// </summary>
    [Undisclosed]
    public static class HttpContextExtensions
    {
        /// <summary>
        /// Enables HTTP client-side caching for the specified context.
        /// </summary>
        /// <param name="context">Context to process.</param>
        /// <param name="lastModified">Last modified date or resource.</param>
        /// <returns>True if the client requested specified the content had not changed since <paramref name="lastModified"/>.</returns>
        public static bool EnableCaching(this HttpContext context, DateTime lastModified) => context.EnableCaching(lastModified, null);
        /// <summary>
        /// Enables HTTP client-side caching for the specified context.
        /// </summary>
        /// <param name="context">Context to process.</param>
        /// <param name="lastModified">Last modified date or resource.</param>
        /// <param name="etag">Entity tag used for determining whether content has changed.</param>
        /// <returns>True if the client requested specified the content had not changed since <paramref name="lastModified"/>.</returns>
        public static bool EnableCaching(this HttpContext context, DateTime lastModified, string etag)
        {
            context.Response.Cache.SetCacheability(HttpCacheability.Public);
            context.Response.Cache.SetLastModified(lastModified > DateTime.Now ? DateTime.Now : lastModified);
            if (!string.IsNullOrEmpty(etag))
                context.Response.Cache.SetETag(etag);

            string ifModifiedSince = context.Request.Headers["If-Modified-Since"];
            if (ifModifiedSince != null
                && DateTime.TryParse(ifModifiedSince, out DateTime date)
                && date.AddMinutes(1) >= lastModified)
            {
                context.Response.StatusCode = 304;
                context.Response.StatusDescription = "Not Modified";
                context.Response.ClearContent();
                return true;
            }

            if (!string.IsNullOrEmpty(etag) && context.Request.Headers["If-None-Match"] == etag)
            {
                context.Response.StatusCode = 304;
                context.Response.StatusDescription = "Not Modified";
                context.Response.ClearContent();
                return true;
            }

            return false;
        }
        /// <summary>
        /// Writes clients-side cache headers based on the MIME type and last modified date.
        /// </summary>
        /// <param name="response">The HTPT response to write the headers to.</param>
        /// <param name="fileName">Name of the file being send to the client.</param>
        /// <param name="lastModified">Date of the last file modification.</param>
        /// <param name="compressed">Determines if the Content-Encoding should be set [gzip].</param>
        public static void WriteCacheHeaders(this HttpResponse response, string fileName, DateTime lastModified, bool compressed)
        {
            const double RevalidationWindowSeconds = 3.0;

            string etag;
            DateTime now = DateTime.Now;

            // etags don't support milliseconds so we need to truncate
            if (lastModified > now)
            {
                lastModified = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond);
            }

            // set etag header
            var nowFileTime = now.ToFileTime();
            var modifiedFileTime = lastModified.ToFileTime();
            string tag = modifiedFileTime.ToString("X8", CultureInfo.InvariantCulture);
            if ((nowFileTime - modifiedFileTime) <= TimeSpan.TicksPerSecond * RevalidationWindowSeconds)
            {
                // W/"FFFFFFFFFFF"
                etag = @"W/""" + tag + '"';
            }
            else
            {
                // "FFFFFFFFFFF"
                etag = '"' + tag + '"';
            }

            response.ContentType = MimeMapping.GetMimeMapping(fileName);

            if (compressed)
            {
                // indicate that the data is gzipped
                response.AppendHeader("Content-Encoding", "gzip");
            }

            response.Cache.SetExpires(DateTime.Now.AddDays(1));
            response.Cache.SetLastModified(lastModified);
            response.Cache.SetETag(etag);

            // indicate that the file can be cached 
            response.Cache.SetCacheability(HttpCacheability.Public);
        }
        /// <summary>
        /// Determines if the client supports gzip.
        /// </summary>
        /// <param name="context">WebContext of the request.</param>
        /// <returns>True if the client supports gzip; othwerwise false.</returns>
        public static bool CompressionSupported(this HttpContext context)
        {
            var encodings = context.Request.Headers["Accept-Encoding"];
            return !string.IsNullOrEmpty(encodings) && encodings.IndexOf("gzip", StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}

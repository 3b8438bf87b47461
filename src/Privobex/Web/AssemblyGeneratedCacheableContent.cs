using System;
using System.Web;

namespace Privobex.Web
{
    /// <summary>
    /// Extension methods to handle HTTP cache headers with dynamically and database-generated content.
    /// </summary>
    [Undisclosed]
    public static class AssemblyGeneratedCacheableContent
    {
        public static bool EnableCaching(this HttpContext context, DateTime lastModified)
        {
            return EnableCaching(context, lastModified, null);
        }


        /// <summary>
        /// Turns on public caching. Returns true, if content doesn't need to be refreshed on client, and uses 304 response code.
        /// </summary>
        public static bool EnableCaching(this HttpContext context, DateTime lastModified, string etag)
        {
            context.Response.Cache.SetCacheability(HttpCacheability.Public);
            // Clamped to the current time so a future timestamp never reaches the Last-Modified
            // header. The 304 check below still compares against the unclamped value.
            context.Response.Cache.SetLastModified((lastModified > DateTime.Now) ? DateTime.Now : lastModified);
            if (!string.IsNullOrEmpty(etag))
                context.Response.Cache.SetETag(etag);

            var headerDate = context.Request.Headers["If-Modified-Since"];

            DateTime ifModifiedSince;
            // The 304 is sent when the client's date plus one minute is at or after lastModified.
            // Example: lastModified 10:00:30 and If-Modified-Since 10:00:00 gives 10:01:00 >=
            // 10:00:30, so 304.
            if (headerDate != null && DateTime.TryParse(headerDate, out ifModifiedSince) && ifModifiedSince.AddMinutes(1) >= lastModified)
            {
                //sometimes the headers get confused with the milliseconds, so add one minute of tolerance...
                // https://connect.microsoft.com/VisualStudio/feedback/details/697025/cache-setlastmodified-causes-pages-to-refresh
                context.Response.StatusCode = 304;
                context.Response.StatusDescription = "Not Modified";
                // Drops any body already buffered, since a 304 response carries none.
                context.Response.ClearContent();
                return true;
            }
            // An exact string match with the header, so a list of several tags or a weak-tag
            // variant never matches.
            if (!string.IsNullOrEmpty(etag) && context.Request.Headers["If-None-Match"] == etag)
            {
                context.Response.StatusCode = 304;
                context.Response.StatusDescription = "Not Modified";
                context.Response.ClearContent();
                return true;
            }

            // False means the caller must write the full content itself.
            return false;
        }
    }
}

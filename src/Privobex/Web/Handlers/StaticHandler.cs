using System;
using System.IO;
using System.IO.Compression;
using System.Web;

namespace Privobex.Web.Handlers
{
    public class StaticHandler : Handler
    {
        private Func<GetHandlerParams, string> searchDelegate;

        /// <summary>
        /// Uses the file path ASP.NET has already mapped for the URL.
        /// </summary>
        public StaticHandler() : this(args => args.PathTranslated) { }
        public StaticHandler(Func<GetHandlerParams, string> getPhysicalPath)
        {
            if (getPhysicalPath == null)
                throw new ArgumentNullException("getPhysicalPath");
            this.searchDelegate = getPhysicalPath;


        }

        /// <summary>
        /// Returns null when neither the file nor its ".gz" copy exists, so later handlers get a
        /// chance.
        /// </summary>
        public override IHttpHandler GetHttpHandler(GetHandlerParams args)
        {
            string actualName;
            bool compressed;
            string requested = this.searchDelegate(args);

            if (FileExists(requested, out actualName, out compressed))
            {
                return new DelegatingHttpHandler(
                    context => ProcessRequest(requested, actualName, compressed, context),
                    false
                );
            }

            //otherwise, null
            return null;
        }

        private static bool FileExists(string requestedDiskPath, out string actualDiskPath, out bool compressed)
        {
            compressed = false;
            actualDiskPath = requestedDiskPath;
            // The plain file takes priority; the ".gz" copy is used only when the plain file is
            // missing.
            if (!File.Exists(requestedDiskPath))
            {
                actualDiskPath = actualDiskPath + ".gz";
                if (File.Exists(actualDiskPath))
                {
                    compressed = true;
                }
                else
                {
                    actualDiskPath = null;
                }
            }
            return (actualDiskPath != null);
        }
        /// <summary>
        /// Helper method that can be called by subclasses to copy an existing file (or its gzipped variant) to a stream.
        /// </summary>
        protected static bool TryCopyDiskStream(Stream target, string requestedDiskPath)
        {
            string actualDiskPath;
            bool compressed;
            if (!FileExists(requestedDiskPath, out actualDiskPath, out compressed))
                return false;

            CopyResourceStream(target, actualDiskPath, compressed);
            return true;
        }
        private static void CopyResourceStream(Stream target, string actualDiskPath, bool decompress)
        {
            if (decompress)
            {
                using (var fileStream = new FileStream(actualDiskPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    using (var decompressionStream = new GZipStream(fileStream, CompressionMode.Decompress))
                    {
                        decompressionStream.CopyTo(target);
                    }
                }
            }
            else
            {
                using (var fileStream = new FileStream(actualDiskPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    fileStream.CopyTo(target);
                }
            }
        }

        private static void ProcessRequest(string requestedDiskPath, string actualDiskPath, bool compressed, HttpContext context)
        {
            var responseStream = context.Response;
            // True only when the client accepts compression and the file on disk is a gzip copy.
            var useCompression = (HttpContextExtensions.CompressionSupported(context) && compressed);
            var diskInfo = new FileInfo(actualDiskPath);

            //Get the current file modified time, stripped of fractions of a second
            var modified = diskInfo.LastWriteTime;
            // Whole seconds match the precision of HTTP dates, so If-Modified-Since comparisons
            // agree.
            var resourceMod = new DateTime(modified.Year, modified.Month, modified.Day, modified.Hour, modified.Minute, modified.Second, 0);

            // if the modified time matches we can quit here
            if (context.EnableCaching(resourceMod))
                return;

            //Write the resource file modified time into the response cache headers
            context.Response.WriteCacheHeaders(requestedDiskPath, resourceMod, compressed && useCompression);

            //Setup a file dependency so that the content is invalidated when the file changes
            responseStream.AddFileDependency(actualDiskPath);

            // Sends the file bytes unchanged, either plain or gzip to a client that accepts it, so
            // the disk size is the correct Content-Length.
            if (!compressed || useCompression)
            {
                //Send the resource file up to the client as-is with its disk size
                responseStream.BufferOutput = false;
                responseStream.AppendHeader("Content-Length", diskInfo.Length.ToString());
                CopyResourceStream(responseStream.OutputStream, actualDiskPath, false);
            }
            else
            {
                //Otherwise we need decompression as the resource can't be returned with its zipped bytes
                CopyResourceStream(responseStream.OutputStream, actualDiskPath, true);
            }
        }
    }
}

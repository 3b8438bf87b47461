/*
 * Talks to an extension feed over HTTP: it lists the packages the feed offers, keeps those this
 * process can load, and downloads a chosen package into a local directory. Both requests build on
 * the feed URL fixed at construction and send the product and version as the User-Agent.
 * GetExtensionsAsync parses the feed's JSON and filters it through IsSupported. DownloadFileAsync
 * takes an extension object like those returned and uses its name, version and publish time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Privobex.Extensibility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Privobex.Otter.Den
{
    public sealed class PrivobexDenClient
    {
        public PrivobexDenClient(string feedUrl, PrivobexProduct product, Version version)
        {
            if (string.IsNullOrEmpty(feedUrl))
                throw new ArgumentNullException(nameof(feedUrl));

            // Trailing slashes are removed so that appending paths such as "/versions" never gives
            // a doubled slash.
            this.FeedUrl = feedUrl.TrimEnd('/');
            this.Product = product;
            this.ProductVersion = version ?? throw new ArgumentNullException(nameof(version));
        }
        /// <summary>
        /// Fills in the product and version from static SDK values; both end up in the User-Agent
        /// header.
        /// </summary>
        public PrivobexDenClient(string feedUrl) : this(feedUrl, PrivobexDenExtension.sdkProduct.Value, Privobex.Extensibility.SDK.ProductVersion)
        {

        }

        public string FeedUrl { get; }
        public PrivobexProduct Product { get; }
        public Version ProductVersion { get; }

        public Task<IReadOnlyList<PrivobexDenExtension>> GetExtensionsAsync()
        {
            return GetExtensionsAsync(false);
        }
        public async Task<IReadOnlyList<PrivobexDenExtension>> GetExtensionsAsync(bool includeIncompatible)
        {
            var request = WebRequest.CreateHttp(this.FeedUrl + "/versions?group=inedox");
            request.AutomaticDecompression = DecompressionMethods.GZip;
            request.UserAgent = this.Product.ToString() + "/" + this.ProductVersion;
            request.UseDefaultCredentials = true;

            var json = default(JArray);
            using (var response = await request.GetResponseAsync().ConfigureAwait(false))
            using (var responseStream = response.GetResponseStream())
            using (var reader = new StreamReader(responseStream, PrivobexLib.UTF8Encoding))
            using (var jreader = new JsonTextReader(reader))
            {
                json = JArray.Load(jreader);
            }

            // Keeps one entry per name, compared case-insensitively. Sorting by version descending
            // before grouping makes Take(1) pick the highest version: entries "Foo" 1.2 and "foo"
            // 1.0 yield only "Foo" 1.2. Entries that are not JSON objects, or that TryParse
            // rejects, are dropped first.
            var extensions = (
                from o in json.OfType<JObject>()
                let e = PrivobexDenExtension.TryParse(o)
                where e != null && IsSupported(e)
                where includeIncompatible || e.IsCompatible()
                orderby e.Version descending
                select e
            )
            .GroupBy(e => e.Name, StringComparer.OrdinalIgnoreCase)
            .SelectMany(g => g.Take(1))
            .OrderBy(e => e.Name);

            return Array.AsReadOnly(extensions.ToArray());
        }

        public async Task DownloadFileAsync(PrivobexDenExtension extension, string targetDirectory)
        {
            if (extension == null)
                throw new ArgumentNullException(nameof(extension));

            if (string.IsNullOrEmpty(targetDirectory))
                throw new ArgumentNullException(nameof(targetDirectory));

            if (!Path.IsPathRooted(targetDirectory))
                throw new ArgumentException("Target directory is not rooted.");

            string fullTargetDirectory = Path.GetFullPath(targetDirectory);
            // The package is saved as the extension name plus ".upack" directly in the target
            // directory. A name with separators or "..", such as "..\x", resolves to another
            // folder, so the directory check fails and the call throws before any request is made.
            string fileName = Path.GetFullPath(Path.Combine(fullTargetDirectory, extension.Name + ".upack"));
            if (!string.Equals(
                    (Path.GetDirectoryName(fileName) ?? string.Empty).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar),
                    fullTargetDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar),
                    StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Extension name is not a valid file name.", nameof(extension));
            }

            // Name and version are escaped so that each one stays a single URL path segment.
            var request = WebRequest.CreateHttp(this.FeedUrl + "/download/inedox/" + Uri.EscapeDataString(extension.Name) + "/" + Uri.EscapeDataString(extension.Version.ToString()));
            request.UserAgent = this.Product.ToString() + "/" + this.ProductVersion;
            // Turns off buffering so the body is streamed to disk rather than held in memory.
            request.AllowReadStreamBuffering = false;
            request.UseDefaultCredentials = true;

            using (var response = await request.GetResponseAsync().ConfigureAwait(false))
            using (var responseStream = response.GetResponseStream())
            {
                // The directory is created only after a response has arrived, so a failed request
                // leaves nothing behind. FileMode.Create overwrites an earlier download with the
                // same name.
                Directory.CreateDirectory(targetDirectory);
                using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.SequentialScan | FileOptions.Asynchronous))
                {
                    await responseStream.CopyToAsync(fileStream).ConfigureAwait(false);
                }
                // When the feed gives a publish time, the file's timestamp is set to it; otherwise
                // the file keeps its download time.
                if (extension.Published != null)
                {
                    File.SetLastWriteTimeUtc(fileName, extension.Published.Value.UtcDateTime);
                }
            }
        }

        internal static bool IsSupported(PrivobexDenExtension e)
        {
            // Only extensions whose target frameworks include this fixed identifier, matched
            // case-insensitively, count as loadable.
            var currentFramework = "net452";
            return e.TargetFrameworks.Contains(currentFramework, StringComparer.OrdinalIgnoreCase);
        }
    }
}

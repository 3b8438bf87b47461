using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Privobex.Extensibility;
using Privobex.Otter;
using Privobex.Otter.Den;
using Privobex.Tests.Otter;
using Xunit;

namespace Privobex.Tests.OtterRafts
{
    [Collection(OtterDatabaseCollection.Name)]
    public class DenClientTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own temp folder, removed in
        /// Dispose.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "otter-feed-" + Guid.NewGuid().ToString("N"));

        public DenClientTests() => Directory.CreateDirectory(Path.Combine(this.folder, "packages"));

        public void Dispose() => Directory.Delete(this.folder, true);

        [Fact]
        public async Task Feed_ListsNewestSupportedPackages_AndDownloadsOne()
        {
            var published = new DateTimeOffset(2026, 3, 4, 5, 6, 7, TimeSpan.Zero);
            // Alpha 1.0.0 suits any Otter and 1.2.0 needs Otter 2.0. Beta is for another product
            // and sets no frameworks. Gamma targets only net6.0.
            this.AddPackage("Alpha", "1.0.0", published, new JArray("net452"), new JArray("Otter"));
            var alpha = this.AddPackage("Alpha", "1.2.0", published, new JArray("net452"), new JArray(new JObject { ["Otter"] = "2.0" }));
            this.AddPackage("Beta", "3.1.0", published, null, new JArray("ProGet"));
            this.AddPackage("Gamma", "1.0.0", published, new JArray("net6.0"), new JArray("Otter"));

            using var feed = new ExtensionFeedStandIn(Path.Combine(this.folder, "packages"));
            OtterConfig.Extensions.UpdateFeedUrl = feed.FeedUrl;
            OtterSdkConfig.Initialize();
            var client = new PrivobexDenClient(OtterConfig.Extensions.UpdateFeedUrl);
            Assert.Equal(PrivobexProduct.Otter, client.Product);

            var extensions = await client.GetExtensionsAsync(true);

            // Passing true lists the newest version of each package whatever the product version
            // needs, so Beta stays in and is shown incompatible below. Gamma is left out for its
            // framework.
            Assert.Equal(new[] { "Alpha 1.2.0", "Beta 3.1.0" }, extensions.Select(e => e.Name + " " + e.Version));
            // The default listing holds what this product's version takes.
            Assert.Equal(new[] { "Alpha 1.0.0" }, (await client.GetExtensionsAsync()).Select(e => e.Name + " " + e.Version));
            // The minimum version is inclusive: 2.0 passes, 1.9 does not.
            Assert.True(extensions[0].IsCompatible(PrivobexProduct.Otter, new Version(2, 0)));
            Assert.False(extensions[0].IsCompatible(PrivobexProduct.Otter, new Version(1, 9)));
            Assert.False(extensions[1].IsCompatible(PrivobexProduct.Otter, new Version(9, 0)));

            var target = Path.Combine(this.folder, "downloaded");
            await client.DownloadFileAsync(extensions[0], target);

            var file = Path.Combine(target, "Alpha.upack");
            Assert.Equal(File.ReadAllBytes(alpha), File.ReadAllBytes(file));
            // The downloaded file's write time is taken from the package's published value.
            Assert.Equal(published.UtcDateTime, File.GetLastWriteTimeUtc(file));
        }

        [Fact]
        public async Task Feed_ErrorsReachTheCaller_AndLeaveNoDownload()
        {
            using var broken = new ExtensionFeedStandIn(Path.Combine(this.folder, "missing"));
            // A trailing slash on the feed URL is accepted. The folder behind this feed does not
            // exist, so every request fails with 500.
            var client = new PrivobexDenClient(broken.FeedUrl + "/", PrivobexProduct.Otter, new Version(1, 0));

            var ex = await Assert.ThrowsAsync<WebException>(() => client.GetExtensionsAsync());
            Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)ex.Response).StatusCode);

            this.AddPackage("Alpha", "1.0.0", null, null, new JArray("Otter"));
            using var feed = new ExtensionFeedStandIn(Path.Combine(this.folder, "packages"));
            var alpha = (await new PrivobexDenClient(feed.FeedUrl, PrivobexProduct.Otter, new Version(1, 0)).GetExtensionsAsync(true)).Single();
            // The package is listed, then its file removed: the broken feed still answers 500 and
            // the good feed 404.
            File.Delete(Path.Combine(this.folder, "packages", "Alpha-1.0.0.upack"));

            var target = Path.Combine(this.folder, "downloaded");
            ex = await Assert.ThrowsAsync<WebException>(() => client.DownloadFileAsync(alpha, target));
            Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)ex.Response).StatusCode);
            ex = await Assert.ThrowsAsync<WebException>(() => new PrivobexDenClient(feed.FeedUrl, PrivobexProduct.Otter, new Version(1, 0)).DownloadFileAsync(alpha, target));
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)ex.Response).StatusCode);
            // A failed download leaves no target folder behind.
            Assert.False(Directory.Exists(target));
        }

        private string AddPackage(string name, string version, DateTimeOffset? published, JArray frameworks, JArray products)
        {
            // Only the fields the client reads. "published" and "_targetFrameworks" are added only
            // when given, so their absence is also tested.
            var manifest = new JObject { ["name"] = name, ["version"] = version, ["title"] = name + " extension", ["_privobexSdkVersion"] = "1.0", ["_privobexProducts"] = products };
            if (published != null)
                manifest["published"] = published.Value;
            if (frameworks != null)
                manifest["_targetFrameworks"] = frameworks;

            var file = Path.Combine(this.folder, "packages", $"{name}-{version}.upack");
            using (var zip = ZipFile.Open(file, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(zip.CreateEntry("upack.json").Open()))
                    writer.Write(manifest.ToString());
                // The dll content is name plus version only so each package file differs.
                using (var writer = new StreamWriter(zip.CreateEntry("package/" + name + ".dll").Open()))
                    writer.Write(name + version);
            }
            return file;
        }
    }
}

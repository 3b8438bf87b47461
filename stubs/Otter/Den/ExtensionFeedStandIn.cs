// Stand-in for the extension package feed (the feed server at OtterConfig.Extensions.UpdateFeedUrl):
// serves the .upack packages of a folder on loopback. GET /versions?group=inedox lists the
// upack.json of each package; GET /download/inedox/{name}/{version} returns the package file.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Privobex.Otter.Den
{
    public sealed class ExtensionFeedStandIn : LoopbackHttpStandIn
    {
        private readonly string packageFolder;

        /// <summary>Starts serving the folder on a free loopback port.</summary>
        public ExtensionFeedStandIn(string packageFolder)
        {
            this.packageFolder = packageFolder ?? throw new ArgumentNullException(nameof(packageFolder));
        }

        public string FeedUrl => this.Url;

        protected override void Answer(HttpListenerContext context)
        {
            try
            {
                this.AnswerFromFolder(context);
            }
            catch (Exception ex)
            {
                Write(context.Response, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
            }
        }

        private void AnswerFromFolder(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            if (!Directory.Exists(this.packageFolder))
                throw new DirectoryNotFoundException("The feed's package folder is missing.");

            if (path.Length == 1 && path[0] == "versions" && context.Request.QueryString["group"] == "inedox")
            {
                var list = new JArray(Directory.EnumerateFiles(this.packageFolder, "*.upack").Select(ReadManifest));
                Write(context.Response, 200, "application/json", Encoding.UTF8.GetBytes(list.ToString()));
                return;
            }

            if (path.Length == 4 && path[0] == "download" && path[1] == "inedox")
            {
                var file = Directory.EnumerateFiles(this.packageFolder, "*.upack").FirstOrDefault(f =>
                {
                    var manifest = ReadManifest(f);
                    return string.Equals((string)manifest["name"], path[2], StringComparison.OrdinalIgnoreCase) && (string)manifest["version"] == path[3];
                });
                if (file != null)
                {
                    Write(context.Response, 200, "application/octet-stream", File.ReadAllBytes(file));
                    return;
                }
            }

            Write(context.Response, 404, "text/plain", Encoding.UTF8.GetBytes("Not found."));
        }

        private static JObject ReadManifest(string packageFile)
        {
            using (var zip = ZipFile.OpenRead(packageFile))
            using (var reader = new StreamReader((zip.GetEntry("upack.json") ?? throw new InvalidDataException(packageFile + " has no upack.json.")).Open()))
                return JObject.Parse(reader.ReadToEnd());
        }
    }
}

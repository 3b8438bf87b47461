using System;
using System.IO;
using System.Linq;

namespace Privobex.Web.Handlers
{
    /// <summary>
    /// Options used to instantiate a new instance of the <see cref="ClientResourceHandler"/> class
    /// </summary>
    public sealed class ClientResourceHandlerOptions
    {
        private string diskPath;
        private string baseResourcesUrl;
        private SearchDelegate getDiskPath;
        private Func<string, string> formatResourceUrl;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientResourceHandlerOptions"/> class
        /// </summary>
        public ClientResourceHandlerOptions()
        {
            Throw404Error = true;
            BaseResourcesUrl = "/resources";
            DiskPath = null;
            // By default the zip is read from a manifest resource in the assembly that holds
            // PrivobexLib.
            GetZipStream = () => typeof(Privobex.PrivobexLib).Assembly.GetManifestResourceStream("Privobex.Web.ClientResources.Embedded.zip");
        }

        /// <summary>
        /// Delegate to determine the path on disk from a request.
        /// <see cref="ClientResourceHandler"/>
        /// </summary>
        public SearchDelegate GetDiskPath
        {
            get
            {
                return this.getDiskPath;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                // DiskPath is cleared because the custom delegate now decides the path, and the
                // stored value would no longer describe it.
                this.diskPath = null;
                this.getDiskPath = value;
            }
        }

        /// <summary>
        /// Delegate to format the URL returned for a requested resource.
        /// </summary>
        public Func<string, string> FormatResourcesUrl
        {
            get
            {
                return formatResourceUrl;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                // BaseResourcesUrl is cleared for the same reason: the custom formatter replaces
                // the prefix-stripping one.
                this.baseResourcesUrl = null;
                this.formatResourceUrl = value;
            }
        }

        /// <summary>
        /// The root file system path to use when responding to requests.
        /// </summary>
        public string DiskPath
        {
            get
            {
                return this.diskPath;
            }
            set
            {
                diskPath = value;

                if (string.IsNullOrWhiteSpace(value))
                {
                    // With no disk path, each request maps to its own translated physical path.
                    this.getDiskPath = handlerParams => handlerParams.PathTranslated;
                }
                else
                {
                    // This reads the diskPath field when the delegate runs, not when it is
                    // created, so a later GetDiskPath assignment nulls the field but replaces this
                    // delegate too.
                    this.getDiskPath = handlerParams => diskPath;
                }
            }
        }

        /// <summary>
        /// The base URL shared by all resources in this handler.
        /// </summary>
        public string BaseResourcesUrl
        {
            get
            {
                return this.baseResourcesUrl;
            }
            set
            {
                this.baseResourcesUrl = value ?? "";
                // Strips the base URL length and leading slashes, for example "/resources/js/a.js"
                // becomes "js/a.js". The prefix is removed by length without checking it, and a
                // string shorter than the base throws.
                this.formatResourceUrl = s => s.Substring(baseResourcesUrl.Length).TrimStart('/');
            }
        }

        public bool Throw404Error { get; set; }

        public Func<Stream> GetZipStream { get; set; }
    }
}

using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Web;
using System.Xml;
using System.Xml.Linq;

namespace Privobex.Web
{
    /// <summary>
    /// Provides extension method to <see cref="WebClient"/>.
    /// </summary>
    public static class WebClientExtensions
    {
        /// <summary>
        /// Downloads the resource as an <see cref="XDocument"/>.
        /// </summary>
        /// <param name="webClient">Web client on which to perform the operation.</param>
        /// <param name="address">URI of the resource to download. This parameter cannot be <c>null</c> or an empty string.</param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static XDocument DownloadXml(this WebClient webClient, string address)
        {
            if (webClient == null)
                throw new ArgumentNullException(nameof(webClient));
            if (string.IsNullOrEmpty(address))
                throw new ArgumentNullException(nameof(address));

            using (var stream = webClient.OpenRead(address))
            using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null, IgnoreWhitespace = true }))
                return XDocument.Load(reader);
        }
    }
}

/*
 * Collects path segments and query pairs, then joins them to a page URL in ToString. Segments are
 * URL-encoded and joined with slashes; query values are data-escaped and joined with ampersands.
 */
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace Privobex.Web.HttpArgs
{
    public sealed class PageFreeUrlBuilder
    {
        private List<string> urlArgs = new List<string>();
        /// <summary>
        /// The default comparer is case-sensitive, and adding a key that is already present throws.
        /// </summary>
        private Dictionary<string, string> queryArgs = new Dictionary<string, string>();

        public PageFreeUrlBuilder(string pageUrl)
        {
            this.PageUrl = pageUrl;
        }
        public string PageUrl { get; }
        public IList<string> UrlArguments
        {
            get { return this.urlArgs; }
        }
        public IDictionary<string, string> QueryArguments
        {
            get { return this.queryArgs; }
        }
        public override string ToString()
        {
            // With nothing added, the page URL is returned unchanged, even when it is null.
            if (this.UrlArguments.Count == 0 && this.QueryArguments.Count == 0)
                return this.PageUrl;

            var urlBuilder = new StringBuilder(this.PageUrl);
            if (this.UrlArguments.Count > 0)
            {
                // For example, "/page" with segments "a b" and "c" gives "/page/a+b/c", because
                // UrlEncode writes a space as "+".
                if (urlBuilder.Length == 0 || urlBuilder[urlBuilder.Length - 1] != '/')
                    urlBuilder.Append('/');

                foreach (var segment in this.UrlArguments)
                {
                    urlBuilder.Append(HttpUtility.UrlEncode(segment));
                    urlBuilder.Append('/');
                }
                // Drops the trailing slash left by the loop.
                urlBuilder.Length -= 1;
            }

            if (this.QueryArguments.Count > 0)
            {
                urlBuilder.Append('?');
                foreach (var arg in this.QueryArguments)
                {
                    // Keys are appended without escaping, while values are escaped; for example, q
                    // = "a b" gives "?q=a%20b".
                    urlBuilder.Append(arg.Key);
                    urlBuilder.Append('=');
                    urlBuilder.Append(System.Uri.EscapeDataString(arg.Value));
                    urlBuilder.Append('&');
                }
                urlBuilder.Length -= 1;
            }

            return urlBuilder.ToString();
        }
    }
}

/*
 * Produces a handler for each lookup that redirects the request to a fixed URL, either permanently
 * or temporarily. It can also append the incoming query string.
 */
using System;
using System.Web;
using Privobex.Web;

namespace Privobex.Web.Handlers
{   
    public sealed class RedirectHandler : Handler
    {
        private readonly string url;
        private readonly bool permanent;
        private readonly bool copyQuery;

        /// <summary>
        /// Only the URL is checked here, and the other constructors chain to this one, so all three
        /// reject a null URL.
        /// </summary>
        public RedirectHandler(string url)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            this.url = url;
        }
        public RedirectHandler(string url, bool permanent)
            : this(url)
        {
            this.permanent = permanent;
        }
        public RedirectHandler(string url, bool permanent, bool copyQueryString)
            : this(url, permanent)
        {
            this.copyQuery = copyQueryString;
        }

        public override IHttpHandler GetHttpHandler(GetHandlerParams args)
        {
            return new DelegatingHttpHandler(
                context =>
                {
                    var query = context.Request.Url.Query;
                    // Request.Url.Query includes its leading "?", so it is appended as-is: url
                    // "/new" with request "/old?a=1" gives "/new?a=1". With copying off, or with
                    // no query on the request, the fixed url is used unchanged.
                    var newUrl = (this.copyQuery && !string.IsNullOrEmpty(query)) ? url + query : url;

                    if (this.permanent)
                        context.Response.RedirectPermanentAndCompleteRequest(newUrl);
                    else
                        context.Response.RedirectAndCompleteRequest(newUrl);
                },
                false
            );
        }
    }
}

/*
 * Non-generic base for DP pages as a SimpleHandler. It owns the page's ClientResourceManager and
 * offers hooks for the navigation bar, notification bar and help URL. It turns processing errors
 * into HttpExceptions, using DpException for POST requests. The resource manager serves
 * "/resources" and maps disk paths through the page's Context, falling back to HttpContext.Current
 * while Context is still unset.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using Privobex.Web.ClientResources;
using Privobex.Web.Controls;
using Privobex.Web.Handlers;
using Privobex.Web.PageFree;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Privobex.Web.DP
{
    public abstract class DpPageBase : SimpleHandler, IPrivobexPage
    {
        internal DpPageBase()
        {
            // MapDiskPath is passed as a delegate, so the context is looked up when a path is
            // mapped, after ProcessRequest has assigned Context.
            this.ctlClientResourceManager = new ClientResourceManager("/resources", MapDiskPath);
        }

        public void IncludeClientResource(IClientResource script)
        {
            this.ctlClientResourceManager.IncludeClientResource(script);
        }

        public HttpContext Context { get; internal set; }
        public CloseModalOptions CloseModalOptions { get; set; }

        public virtual ISimpleControl GetNavigationBar() => null;
        public virtual ISimpleControl GetNotificationBar() => null;

        /// <summary>
        /// Sealed overrides keep the base content type, encoding and reusability so derived pages
        /// cannot change them.
        /// </summary>
        protected sealed override string ResponseContentType => base.ResponseContentType;
        protected sealed override Encoding ResponseContentEncoding => base.ResponseContentEncoding;
        protected sealed override bool IsReusable => base.IsReusable;
        ClientResourceManager IPrivobexPage.ClientResourceManager => this.ctlClientResourceManager;

        /// <summary>
        /// Uses the page's own context when assigned, otherwise the ambient request context.
        /// </summary>
        private string MapDiskPath(string path) => (this.Context ?? HttpContext.Current).Server.MapPath(path);
        internal ClientResourceManager ctlClientResourceManager { get; }

        public virtual string GetHelpUrl() => null;

        /// <summary>
        /// Shorthand for building a named argument pair.
        /// </summary>
        protected static KeyValuePair<string, object> Arg(string name, object value)
        {
            return new KeyValuePair<string, object>(name, value);
        }

        /// <summary>
        /// Both branches rethrow with the original message and the exception as inner; only the
        /// exception type differs between POST and other requests.
        /// </summary>
        protected override void ProcessError(HttpContext context, Exception ex)
        {
            // Always wrap errors in a web context on "POST" requests
            if (string.Equals(context.Request.RequestType, "POST", StringComparison.OrdinalIgnoreCase))
                throw new DpException(ex);
            throw new HttpException(ex.Message, ex);
        }

        /// <summary>
        /// Same copy helper as in DpControlBase: TSource's read-write properties are assigned onto
        /// the target, and properties declared only on TTarget are untouched.
        /// </summary>
        protected static void CopyProperties<TSource, TTarget>(TSource source, TTarget target)
            where TTarget : TSource
        {
            foreach (var prop in typeof(TSource).GetProperties())
                if (prop.CanRead && prop.CanWrite)
                    prop.SetValue(target, prop.GetValue(source));
        }
    }
}

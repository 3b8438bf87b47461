/*
 * Base for handlers that are their own IHttpHandler: a lookup returns the instance itself. Each
 * request clears the response, applies the subclass's content type and encoding, then calls the
 * subclass's ProcessRequest. Exceptions other than thread aborts become a plain-text 500 response
 * through ProcessError.
 */
using System;
using System.Text;
using System.Threading;
using System.Web;
using Privobex.Licensing;

namespace Privobex.Web.Handlers
{
    public abstract class SimpleHandler : Handler, IHttpHandler, ILicenseable
    {
        bool IHttpHandler.IsReusable => this.IsReusable;
        /// <summary>
        /// ThreadAbortException is rethrown, so Response.End and redirects that abort the thread
        /// are not reported as errors.
        /// </summary>
        void IHttpHandler.ProcessRequest(HttpContext context)
        {
            context.Response.Clear();
            try
            {
                context.Response.ContentType = this.ResponseContentType;
                context.Response.ContentEncoding = this.ResponseContentEncoding;
                this.ProcessRequest(context);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.ProcessError(context, ex);
            }
        }

        /// <summary>
        /// The default is reusable, so ASP.NET may reuse one instance across requests and any
        /// per-request state kept in fields would be shared.
        /// </summary>
        protected virtual bool IsReusable => true;
        protected virtual string ResponseContentType => "text/plain";
        protected virtual Encoding ResponseContentEncoding => Encoding.UTF8;
        public virtual bool LicenseRequired => true;

        protected abstract void ProcessRequest(HttpContext context);
        /// <summary>
        /// Sealed so that the registered instance is the handler that actually runs.
        /// </summary>
        public sealed override IHttpHandler GetHttpHandler(GetHandlerParams args)
        {
            return this;
        }

        /// <summary>
        /// The message is written after any output the handler already produced, since the response
        /// is only cleared before processing starts.
        /// </summary>
        protected virtual void ProcessError(HttpContext context, Exception ex)
        {
            context.Response.ContentType = "text/plain";
            context.Response.StatusCode = 500;
            context.Response.Write("ERROR: " + ex.Message);
        }
    }
}

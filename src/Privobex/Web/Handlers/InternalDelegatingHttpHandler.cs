/*
 * Adapts an action on the request context into an IHttpHandler whose reusability is fixed at
 * construction. Processing a request just invokes the action.
 */
using System;
using System.Web;

namespace Privobex.Web.Handlers
{
    internal sealed class InternalDelegatingHttpHandler : IHttpHandler
    {
        private Action<HttpContext> handler;
        private bool isReusable;

        public InternalDelegatingHttpHandler(Action<HttpContext> handler, bool isReusable)
        {
            if (handler == null)
                throw new ArgumentNullException("handler");
            this.handler = handler;
            this.isReusable = isReusable;
        }

        /// <summary>
        /// Both members are explicit interface implementations, so they can be reached only through
        /// IHttpHandler.
        /// </summary>
        bool IHttpHandler.IsReusable => this.isReusable;
        void IHttpHandler.ProcessRequest(HttpContext context) => this.handler(context);
    }
}

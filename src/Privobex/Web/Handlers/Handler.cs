/*
 * Turns a request description into an IHttpHandler in one of three ways. It can call a supplied
 * function, wrap a per-request action in a new DelegatingHttpHandler, or defer to a subclass that
 * overrides GetHttpHandler.
 */
using System;
using System.Web;

namespace Privobex.Web.Handlers
{
    public class Handler
    {
        private Func<GetHandlerParams, IHttpHandler> GetHandlerDelegate { get; }
        private Action<HttpContext> ProcessRequestDelegate { get; }

        /// <summary>
        /// Subclasses using this constructor must override GetHttpHandler, or the default delegate
        /// throws InvalidOperationException on the first lookup.
        /// </summary>
        protected Handler()
        {
            this.GetHandlerDelegate = args => { throw new InvalidOperationException($"{nameof(GetHttpHandler)} was not overridden and no delegates were passed into the constructor."); };
        }
        public Handler(Func<GetHandlerParams, IHttpHandler> getHandlerDelegate)
        {
            if (getHandlerDelegate == null)
                throw new ArgumentNullException(nameof(getHandlerDelegate));
            this.GetHandlerDelegate = getHandlerDelegate;
        }
        public Handler(Action<HttpContext> processRequestDelegate)
        {
            if (processRequestDelegate == null)
                throw new ArgumentNullException(nameof(processRequestDelegate));
            this.ProcessRequestDelegate = processRequestDelegate;
            // A new non-reusable wrapper is created on every lookup, so each request gets its own
            // handler around the same action.
            this.GetHandlerDelegate = args => new DelegatingHttpHandler(processRequestDelegate, false);
        }

        public virtual IHttpHandler GetHttpHandler(GetHandlerParams args)
        {
            return this.GetHandlerDelegate(args);
        }
    }
}

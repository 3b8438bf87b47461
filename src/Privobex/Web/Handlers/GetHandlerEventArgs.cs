/*
 * Carries one request's lookup inputs and outputs between the factory and its BeforeGetHandler and
 * AfterGetHandler subscribers. GetHandlerParams is fixed at construction. Handler and HttpHandler
 * are the slots subscribers fill to choose a handler.
 */
using System;
using System.Web;

namespace Privobex.Web.Handlers
{
    public sealed class GetHandlerEventArgs : EventArgs
    {
        public GetHandlerEventArgs(GetHandlerParams handlerParams)
        {
            this.Params = handlerParams;
        }
        public GetHandlerParams Params { get; private set; }
        /// <summary>
        /// When set during BeforeGetHandler, this is resolved into HttpHandler and replaces any
        /// value already set there.
        /// </summary>
        public Handler Handler { get; set; }
        public IHttpHandler HttpHandler { get; set; }
    }

    public sealed class GetHandlerParams
    {
        public GetHandlerParams(HttpContext context, string requestType, string url, string pathTranslated)
        {
            this.Context = context;
            this.RequestType = requestType;
            this.Url = url;
            this.PathTranslated = pathTranslated;
        }

        public HttpContext Context { get; private set; }
        public string RequestType { get; private set; }
        public string Url { get; private set; }
        public string PathTranslated { get; private set; }
    }
}

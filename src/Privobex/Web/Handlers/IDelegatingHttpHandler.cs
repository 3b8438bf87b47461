/*
 * An HTTP handler that exposes the MethodInfo it delegates to, plus delegate types for request
 * processing and searches.
 */
using System.Reflection;
using System.Web;

namespace Privobex.Web.Handlers
{
    public interface IDelegatingHttpHandler : IHttpHandler
    {
        MethodInfo Method { get; }
    }

    public delegate void ProcessRequestDelegate(HttpContext context);

    public delegate string SearchDelegate(GetHandlerParams args);
}

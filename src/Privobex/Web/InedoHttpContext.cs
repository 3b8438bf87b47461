using System.Web;

namespace Privobex.Web
{
    /// <summary>
    /// The HTTP context of the request being served, or null outside a request.
    /// </summary>
    public static class InedoHttpContext
    {
        public static HttpContext Current => HttpContext.Current;
    }
}

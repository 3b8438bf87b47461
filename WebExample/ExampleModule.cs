using System;
using System.Web;
using Privobex;
using Privobex.Web;
using Privobex.Web.Handlers;
using Privobex.Web.PageFree;

namespace WebExample
{
    /// <summary>
    /// The example application's module: registers the framework's handlers on the first request.
    /// </summary>
    public sealed class ExampleModule : PrivobexHttpModule
    {
        protected override void BeginFirstRequest(HttpApplication app)
        {
            DynamicHttpHandling.AddHandler(p => p.Url == "/old-home", new RedirectHandler("/", false, true));
            DynamicHttpHandling.AddHandler(p => p.Url == "/hello", new Handler(ctx =>
            {
                ctx.Response.ContentType = "text/plain";
                ctx.Response.Write("Hello from a Handler");
            }));
            DynamicHttpHandling.AddHandler(p => p.Url == "/ping", new PingHandler());
            // URLs under this prefix also satisfy the broader /resources/ predicate registered
            // below, so the two registrations overlap for this assembly's resources.
            DynamicHttpHandling.AddHandler(
                p => p.Url.StartsWith("/resources/" + typeof(ClientResourceHandler).Assembly.GetName().Name + "/", StringComparison.OrdinalIgnoreCase),
                new ClientResourceHandler(typeof(ClientResourceHandler).Assembly, "/resources"));
            DynamicHttpHandling.AddHandler(new PageFreeHandler(typeof(ExampleModule).Assembly));
            DynamicHttpHandling.AddHandler(p => p.Url.StartsWith("/resources/", StringComparison.OrdinalIgnoreCase), new StaticHandler());
            DynamicHttpHandling.AfterGetHandler += (s, e) =>
            {
                // Assigns only when no handler was chosen, so a matched request keeps its handler
                // and the 404 covers just unmatched URLs.
                if (e.HttpHandler == null)
                    e.HttpHandler = new DelegatingHttpHandler(NotFound, false);
            };
        }

        private static void NotFound(HttpContext context)
        {
            context.Response.StatusCode = 404;
            context.Response.ContentType = "text/plain";
            context.Response.Write("Not found: " + context.Request.Path);
        }
    }

    /// <summary>
    /// A handler that serves requests itself.
    /// </summary>
    public sealed class PingHandler : SimpleHandler
    {
        protected override void ProcessRequest(HttpContext context)
        {
            // Any value, even an empty one as in ?fail=, makes the request throw, which lets the
            // error path be exercised on purpose.
            if (context.Request.QueryString["fail"] != null)
                throw new InvalidOperationException("Ping failed as asked.");
            context.Response.Write("pong");
        }
    }

    /// <summary>
    /// Calls reached through DynamicDelegateHandler's /0x44/ URLs.
    /// </summary>
    public static class ExampleCalls
    {
        /// <summary>
        /// C# arithmetic is unchecked unless the project turns checking on, so a sum past
        /// int.MaxValue wraps to a negative number rather than failing.
        /// </summary>
        [AjaxMethod]
        public static object Add(int a, int b) => new { Sum = a + b };

        [AjaxMethod]
        public static void Echo(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            // A missing text argument concatenates as nothing, giving just "echo ".
            context.Response.Write("echo " + context.Request.QueryString["text"]);
        }
    }
}

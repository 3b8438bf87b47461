using System;
using System.Linq;
using System.Web;

namespace Privobex.Web
{
    /// <summary>
    /// Provides extension methods for the <see cref="HttpResponse"/> class.
    /// </summary>
    public static class HttpResponseExtensions
    {
        /// <summary>
        /// Redirects the HTTP response and aborts the page execution, preventing the redirection from being
        /// aborted when it is executed within a try{} block.
        /// </summary>
        /// <param name="response"><see cref="HttpResponse"/> on which to operate.</param>
        /// <param name="url">Redirect URL.</param>
        public static void RedirectAndCompleteRequest(this HttpResponse response, string url)
        {
            // Redirect is called with endResponse false, so no ThreadAbortException is raised and
            // a surrounding try block cannot swallow the redirect.
            if (response == null)
                throw new ArgumentNullException(nameof(response));

            response.Redirect(url, false);

            // CompleteRequest skips the remaining pipeline events, but code after this call in the
            // current method still runs. Without a current context or application instance, only
            // the redirect headers are set.
            var context = HttpContext.Current;
            if (context != null)
            {
                var instance = context.ApplicationInstance;
                if (instance != null)
                    instance.CompleteRequest();
            }
        }
        /// <summary>
        /// Redirects the HTTP response and aborts the page execution, preventing the redirection from being
        /// aborted when it is executed within a try{} block.
        /// </summary>
        /// <param name="response"><see cref="HttpResponse"/> on which to operate.</param>
        /// <param name="url">Redirect URL.</param>
        public static void RedirectPermanentAndCompleteRequest(this HttpResponse response, string url)
        {
            if (response == null)
                throw new ArgumentNullException(nameof(response));

            // Same as the temporary redirect, but sends a permanent (301) status.
            response.RedirectPermanent(url, false);

            var context = HttpContext.Current;
            if (context != null)
            {
                var instance = context.ApplicationInstance;
                if (instance != null)
                    instance.CompleteRequest();
            }
        }
    }
}

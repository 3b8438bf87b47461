/*
 * Serves as a base for HTTP modules. Init subscribes each pipeline event to a matching virtual
 * hook that receives the HttpApplication, so derived modules override only the hooks they need. An
 * extra BeginRequest handler runs BeginFirstRequest once per derived type, guarded by a static
 * lock and set. The default AuthenticateRequest reads the forms-authentication cookie, renews the
 * ticket when old, and sets Context.User with no roles; any failure blanks the cookie.
 */
using System.Security.Principal;
using System.Web;
using System.Web.Security;

namespace Privobex.Web
{
    /// <summary>
    /// Wrapper for an httpModule.
    /// </summary>
    [Undisclosed]
#pragma warning disable CA1816 // Dispose methods should call SuppressFinalize
    public abstract class PrivobexHttpModule : IHttpModule
    {
        /// <summary>
        /// Static, so it is shared by every module instance and every HttpApplication in the app
        /// domain. BeginFirstRequest runs once per derived module type in the app domain, not once
        /// per application instance.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<System.Type> startedTypes = new System.Collections.Generic.HashSet<System.Type>();
        /// <summary>
        /// Guards startedTypes, because a HashSet isn't thread-safe and several HttpApplication
        /// instances may handle first requests concurrently.
        /// </summary>
        private static readonly object @lock = new object();

        /// <summary>
        /// Constructs an PrivobexHttpModule.
        /// </summary>
        protected PrivobexHttpModule() { }

        private void Initialize(HttpApplication app)
        {
            // Handlers run in subscription order, so on the first request the BeginRequest hook
            // runs before BeginFirstRequest.
            app.BeginRequest += (s, e) => this.BeginRequest((HttpApplication)s);
            app.AuthenticateRequest += (s, e) => this.AuthenticateRequest((HttpApplication)s);
            app.PostAuthenticateRequest += (s, e) => this.PostAuthenticateRequest((HttpApplication)s);
            app.AuthorizeRequest += (s, e) => this.AuthorizeRequest((HttpApplication)s);
            app.PostMapRequestHandler += (s, e) => this.PostMapRequestHandler((HttpApplication)s);
            app.EndRequest += (s, e) => this.EndRequest((HttpApplication)s);
            app.Error += (s, e) => this.Error((HttpApplication)s);
            app.BeginRequest += (s, e) =>
            {
                // BeginFirstRequest runs while the lock is held, so other first-request checks
                // wait for it; since Add comes first, a type stays marked as started even if the
                // hook throws.
                lock (@lock)
                    if (startedTypes.Add(this.GetType()))
                    {
                        this.BeginFirstRequest((HttpApplication)s);
                    }
            };
        }

        protected virtual void BeginRequest(HttpApplication app) { }
        protected virtual void BeginFirstRequest(HttpApplication app) { }
        /// <summary>
        /// Returns without setting a user when there is no cookie or the ticket has expired.
        /// </summary>
        protected virtual void AuthenticateRequest(HttpApplication app)
        {
            var cookie = app.Context.Request.Cookies[FormsAuthentication.FormsCookieName];
            if (cookie == null)
                return;

            try
            {
                var ticket = FormsAuthentication.Decrypt(cookie.Value);
                if (ticket.Expired)
                    return;
                // RenewTicketIfOld returns the same instance unless more than half the timeout has
                // passed, so the reference comparison detects a renewal.
                var renewedTicket = FormsAuthentication.RenewTicketIfOld(ticket);
                if (renewedTicket != ticket)
                {
                    var encryptedTicket = FormsAuthentication.Encrypt(renewedTicket);
                    // A persistent ticket's cookie gets the new expiry; a non-persistent one stays
                    // a session cookie.
                    if (renewedTicket.IsPersistent)
                        cookie.Expires = renewedTicket.Expiration;

                    cookie.Value = encryptedTicket;
                    cookie.Secure = FormsAuthentication.RequireSSL;
                    cookie.HttpOnly = true;
                    if (FormsAuthentication.CookieDomain != null)
                        cookie.Domain = FormsAuthentication.CookieDomain;

                    // Removing first leaves exactly one cookie with this name in the response.
                    app.Context.Response.Cookies.Remove(cookie.Name);
                    app.Context.Response.Cookies.Add(cookie);
                }

                // The user is built from the ticket's name with an empty role list.
                app.Context.User = new GenericPrincipal(new GenericIdentity(ticket.Name), new string[0]);
            }
            catch
            {
                // don't allow them authentication
                cookie.Value = null;
                // The blanked cookie replaces the client's one, and the request continues without
                // a user.
                app.Context.Response.Cookies.Remove(cookie.Name);
                app.Context.Response.Cookies.Add(cookie);
            }
        }
        protected virtual void PostAuthenticateRequest(HttpApplication app) { }
        protected virtual void AuthorizeRequest(HttpApplication app) { }
        protected virtual void PostMapRequestHandler(HttpApplication app) { }
        protected virtual void EndRequest(HttpApplication app) { }
        protected virtual void Error(HttpApplication app) { }

        /// <summary>
        /// ASP.NET calls Init for each module instance on its own HttpApplication, so the handlers
        /// are subscribed per application instance.
        /// </summary>
        void IHttpModule.Init(HttpApplication context) => this.Initialize(context);
        void IHttpModule.Dispose() { }
    }
#pragma warning restore CA1816 // Dispose methods should call SuppressFinalize
}

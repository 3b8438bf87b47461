/*
 * Acts as the ASP.NET handler factory and picks an IHttpHandler for each request in up to four
 * stages. First, BeforeGetHandler subscribers may supply a Handler or an IHttpHandler and end the
 * search. Otherwise the registered handlers are tried in registration order, each behind an
 * optional predicate, and the first non-null result wins. If nothing matched and the request is a
 * delegated one, the delegate handler answers it. Finally, AfterGetHandler sees the chosen handler
 * and may replace it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Privobex.Web.Handlers
{
    public sealed class DynamicHttpHandling : IHttpHandlerFactory
    {
        /// <summary>
        /// This static array is copy-on-write. Writers build a new array and swap the reference, so
        /// GetHandler can loop over the current array without locking while registrations are
        /// added.
        /// </summary>
        private static HandlerWithPredicate[] handlerWithPredicates = new HandlerWithPredicate[] { };
        /// <summary>
        /// Serializes writers, so two concurrent additions cannot both copy the old array and lose
        /// one entry.
        /// </summary>
        private static readonly object syncLock = new object();

        /// <summary>
        /// A null Predicate means the handler is tried for every request.
        /// </summary>
        private struct HandlerWithPredicate
        {
            public Func<GetHandlerParams, bool> Predicate;
            public Handler Handler;
        }

        /// <summary>
        /// Rejects a null handler and a Handler instance that is already registered. Each call
        /// grows the array by one and keeps the earlier entries first, so registration order is
        /// lookup order.
        /// </summary>
        private static void AddHandlerWithPredicate(Handler handler, Func<GetHandlerParams, bool> predicate = null)
        {
            if (handler == null)
                throw new ArgumentNullException("handler");

            lock (syncLock)
            {
                // The duplicate check sits inside the lock so it sees the same array that is about
                // to be copied.
                if (handlerWithPredicates.Any(h => h.Handler == handler))
                    throw new ArgumentException("Cannot add the same handler.");

                // add it to the existing array
                var tmp = new HandlerWithPredicate[handlerWithPredicates.Length + 1];
                handlerWithPredicates.CopyTo(tmp, 0);

                tmp[tmp.Length - 1] = new HandlerWithPredicate { Handler = handler, Predicate = predicate };

                // The finished array is published in one assignment, so readers see either the old
                // array or the new one, never a partly filled one.
                handlerWithPredicates = tmp;
            }
        }

        /// <summary>
        /// URL creation and delegated-request detection are handed to DynamicDelegateHandler.
        /// </summary>
        public static string GetProcessRequestDelegateUrl(Action<HttpContext> method)
        {
            return DynamicDelegateHandler.GetDelegateUrl(method);
        }

        public static string GetJavascriptDataUrl(Delegate method)
        {
            return DynamicDelegateHandler.GetDelegateUrl(method);
        }
        /// <summary>
        /// Each generic overload only fixes the delegate type at the call site and passes the
        /// delegate on to the same GetDelegateUrl call.
        /// </summary>
        public static string GetJavascriptDataUrl<TResult>(Func<TResult> getData)
        {
            return DynamicDelegateHandler.GetDelegateUrl(getData);
        }
        public static string GetJavascriptDataUrl<T, TResult>(Func<T, TResult> getData)
        {
            return DynamicDelegateHandler.GetDelegateUrl(getData);
        }
        public static string GetJavascriptDataUrl<T1, T2, TResult>(Func<T1, T2, TResult> getData)
        {
            return DynamicDelegateHandler.GetDelegateUrl(getData);
        }
        public static string GetJavascriptDataUrl<T1, T2, T3, TResult>(Func<T1,T2,T3,TResult> getData)
        {
            return DynamicDelegateHandler.GetDelegateUrl(getData);
        }
        public static string GetJavascriptDataUrl<T1, T2, T3, T4, TResult>(Func<T1, T2, T3, T4, TResult> getData)
        {
            return DynamicDelegateHandler.GetDelegateUrl(getData);
        }
        public static string GetJavascriptDataUrl<T1, T2, T3, T4,T5, TResult>(Func<T1, T2, T3, T4,T5, TResult> getData)
        {
            return DynamicDelegateHandler.GetDelegateUrl(getData);
        }
        public static string GetJavascriptDataUrl<T1, T2, T3, T4, T5,T6, TResult>(Func<T1, T2, T3, T4, T5,T6, TResult> getData)
        {
            return DynamicDelegateHandler.GetDelegateUrl(getData);
        }
        public static string GetJavascriptDataUrl<T1, T2, T3, T4, T5, T6, T7, TResult>(Func<T1, T2, T3, T4, T5, T6, T7, TResult> getData)
        {
            return DynamicDelegateHandler.GetDelegateUrl(getData);
        }

        public static bool IsProcessRequestDelegatedRequest(HttpContext ctx)
        {
            return DynamicDelegateHandler.IsDelegated(ctx);
        }

        public static void AddHandler(Handler handler)
        {
            AddHandlerWithPredicate(handler, null);
        }
        /// <summary>
        /// The delegate overloads wrap the function in a new Handler on every call, so the
        /// duplicate check never rejects them.
        /// </summary>
        public static void AddHandler(Func<GetHandlerParams, IHttpHandler> handlerDelegate)
        {
            AddHandlerWithPredicate(new Handler(a => handlerDelegate(a)));
        }
        public static void AddHandler(Func<GetHandlerParams, bool> predicate, Handler handler)
        {
            AddHandlerWithPredicate(handler, predicate);
        }
        public static void AddHandler(Func<GetHandlerParams, bool> predicate, Func<GetHandlerParams, IHttpHandler> handlerDelegate)
        {
            AddHandlerWithPredicate(new Handler(a => handlerDelegate(a)), predicate);
        }

        public static event EventHandler<GetHandlerEventArgs> BeforeGetHandler;
        public static event EventHandler<GetHandlerEventArgs> AfterGetHandler;

        /// <summary>
        /// Example: one before-subscriber leaves both properties null, and the registrations are A
        /// (predicate false), B (no predicate, returns null) and C (no predicate, returns h). A is
        /// skipped, B yields nothing and C's h is chosen, so the delegate handler is never
        /// consulted.
        /// </summary>
        IHttpHandler IHttpHandlerFactory.GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            var args = new GetHandlerEventArgs(new GetHandlerParams(context, requestType, url, pathTranslated));

            // first call them via delegate
            var before = BeforeGetHandler;
            if (before != null)
            {
                before(this, args);
                // If a subscriber sets a Handler, its result overwrites any HttpHandler the
                // subscriber set directly. When that result is null, the search goes on to the
                // registrations.
                if (args.Handler != null)
                    args.HttpHandler = args.Handler.GetHttpHandler(args.Params);

                // if it was set, we can stop
                if (args.HttpHandler != null)
                    return args.HttpHandler;
            }

            // then look at registrations
            foreach (var handlerWithPredicate in handlerWithPredicates)
            {
                // A predicate that throws lets the exception escape GetHandler.
                if (handlerWithPredicate.Predicate == null || handlerWithPredicate.Predicate(args.Params))
                {

                    var handler = handlerWithPredicate.Handler.GetHttpHandler(args.Params);
                    if (handler != null)
                    {
                        args.HttpHandler = handler;
                        // The search stops at the first non-null handler, so later matching
                        // registrations are not asked.
                        break;
                    }
                }
            }

            // if we are still null, check the delegate handler
            if (args.HttpHandler == null && DynamicDelegateHandler.IsDelegated(context))
                args.HttpHandler = DynamicDelegateHandler.Instance.GetHttpHandler(args.Params);

            // and finally let them know
            var after = AfterGetHandler;
            // AfterGetHandler runs even when no handler was found, and whatever HttpHandler it
            // leaves in args is the return value.
            if (after != null)
                after(this, args);

            return args.HttpHandler;
        }

        /// <summary>
        /// Handlers are not pooled or tracked here, so there is nothing to release.
        /// </summary>
        void IHttpHandlerFactory.ReleaseHandler(IHttpHandler handler)
        {
        }
    }
}

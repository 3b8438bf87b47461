/*
 * Maps request URLs to handler types found by scanning an assembly for classes that carry
 * CanonicalUrlAttribute, AlternateUrlAttribute or RegexUrlAttribute. The constructor gathers those
 * pages, validates them, then fills a case-insensitive dictionary of exact URLs and an array of
 * compiled regexes. GetHttpHandler tries the dictionary first and falls back to the regexes. Each
 * entry holds a factory delegate that builds a new page instance per request or, for redirecting
 * alternate URLs, a RedirectHandler aimed at the canonical URL. Both lookup structures are written
 * only in the constructor and only read afterwards.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using System.Web;
using Privobex.Web.Handlers;

namespace Privobex.Web.PageFree
{
    [Undisclosed]
    public sealed class PageFreeHandler : Handler
    {
        /// <summary>
        /// Attributes gathered for one candidate type; the arrays are empty rather than null when
        /// the type has none of that kind, and CanonicalUrlAttribute is null when absent.
        /// </summary>
        private sealed class PageFreePageInfo
        {
            public Type PageType;
            public CanonicalUrlAttribute CanonicalUrlAttribute;
            public AlternateUrlAttribute[] AlternateUrlAttributes;
            public RegexUrlAttribute[] RegexUrlAttributes;
        }
        private sealed class RegexHandlerInfo : HandlerInfo
        {
            public RegexHandlerInfo(Type pageType, string matchExpression)
                : base(pageType, true)
            {
                // IgnoreCase with CultureInvariant makes regex matching case-insensitive like the
                // dictionary lookup; ExplicitCapture makes only named groups capture.
                this.MatchExpression = new Regex(matchExpression, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);
            }

            public Regex MatchExpression { get; }
        }
        private sealed class AlternateUrlInfo : HandlerInfo
        {
            /// <summary>
            /// A redirect type of None means the alternate URL serves the page itself, so the base
            /// class builds the page factory; any other redirect type skips that and sets Factory
            /// below instead.
            /// </summary>
            public AlternateUrlInfo(Type pageType, RedirectType redirectType, string canonicalUrl, bool copyQueryString)
                : base(pageType, redirectType == RedirectType.None)
            {
                this.RedirectType = redirectType;
                this.CanonicalUrl = canonicalUrl;
                this.CopyQueryString = copyQueryString;

                if (redirectType != RedirectType.None)
                {
                    // Each request to a redirecting alternate URL gets a new RedirectHandler that
                    // targets the canonical URL, permanent only for RedirectType.Permanent, with
                    // the query string copied when CopyQueryString is set.
                    this.Factory = a => (new RedirectHandler(this.CanonicalUrl, this.RedirectType == RedirectType.Permanent, this.CopyQueryString)).GetHttpHandler(a);
                }
            }

            public RedirectType RedirectType { get; }
            public string CanonicalUrl { get; }
            public bool CopyQueryString { get; }
        }
        private sealed class CanonicalUrlInfo : HandlerInfo
        {
            public CanonicalUrlInfo(Type pageType)
                : base(pageType, true)
            {
            }
        }
        /// <summary>
        /// Common base for table entries: a page type plus the Factory that GetHttpHandler calls.
        /// Factory stays null when generateFactory is false and no subclass assigns it.
        /// </summary>
        private abstract class HandlerInfo
        {
            protected HandlerInfo(Type pageType, bool generateFactory)
            {
                this.PageType = pageType;

                if (generateFactory)
                    this.Factory = GetStaticFactory(pageType);
            }

            public Type PageType { get; }
            public Func<GetHandlerParams, IHttpHandler> Factory { get; protected set; }

            private static Func<GetHandlerParams, IHttpHandler> GetStaticFactory(Type pageType)
            {
                // Builds a delegate that ignores its GetHandlerParams argument and returns new
                // pageType(); GetConstructor(Type.EmptyTypes) finds only a public parameterless
                // constructor, so the page type needs one.
                var method = new DynamicMethod(string.Empty, typeof(IHttpHandler), new[] { typeof(GetHandlerParams) }, pageType);
                var ilgen = method.GetILGenerator();
                ilgen.Emit(OpCodes.Newobj, pageType.GetConstructor(Type.EmptyTypes));
                ilgen.Emit(OpCodes.Ret);
                return (Func<GetHandlerParams, IHttpHandler>)method.CreateDelegate(typeof(Func<GetHandlerParams, IHttpHandler>));
            }
        }

        /// <summary>
        /// Exact-URL table, keyed case-insensitively, holding both canonical and alternate URLs.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, HandlerInfo> standardHandlers;
        /// <summary>
        /// Regex fallback entries, consulted only when the exact table has no key for the URL.
        /// </summary>
        private RegexHandlerInfo[] regexHandlers;

        public PageFreeHandler(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException(nameof(assembly));

            // Materialized once because ValidateAttributes and the queries below each enumerate it
            // again; the lazy iterator would otherwise rescan the assembly every time.
            var pages = FindAllPageFreePages(assembly).ToList();
            // Validation runs before any table is built, so a bad attribute set stops construction
            // with InvalidOperationException.
            ValidateAttributes(pages);

            var pagesWithCanonical = pages.Where(p => p.CanonicalUrlAttribute != null).ToList();
            var alternateUrlAttributes = pages.SelectMany(p => p.AlternateUrlAttributes, (p, a) => new { Page = p, Attr = a }).ToList();

            // Presized to the total entry count; validation guarantees that canonical and
            // alternate URLs never share a key, so the indexer assignments below never overwrite
            // one another.
            this.standardHandlers = new System.Collections.Generic.Dictionary<string, HandlerInfo>(
                pagesWithCanonical.Count + alternateUrlAttributes.Count,
                StringComparer.OrdinalIgnoreCase
            );

            foreach (var alt in alternateUrlAttributes)
            {
                // A non-redirecting alternate on a page without a canonical URL gets an empty
                // canonical string, which its factory never uses because it builds the page
                // directly.
                this.standardHandlers[alt.Attr.AlternateUrl] = new AlternateUrlInfo(
                    alt.Page.PageType,
                    alt.Attr.RedirectType,
                    alt.Page.CanonicalUrlAttribute != null ? alt.Page.CanonicalUrlAttribute.CanonicalUrl : string.Empty,
                    alt.Attr.CopyQueryString
                );
            }
            foreach (var page in pagesWithCanonical)
            {
                this.standardHandlers[page.CanonicalUrlAttribute.CanonicalUrl] = new CanonicalUrlInfo(page.PageType);
            }

            var regexUrlAttributes = pages.SelectMany(p => p.RegexUrlAttributes, (p, r) => new { Page = p, Attr = r });
            // Regex construction, including compilation, runs in parallel; without AsOrdered the
            // array order need not follow attribute order.
            this.regexHandlers = regexUrlAttributes
                .AsParallel()
                .Select(r => new RegexHandlerInfo(r.Page.PageType, r.Attr.FullExpression))
                .ToArray();
        }
        public override IHttpHandler GetHttpHandler(GetHandlerParams args)
        {
            HandlerInfo info;

            // if there is no standard handler associated with this URL, try to find a regex handler
            if (!this.standardHandlers.TryGetValue(args.Url, out info))
            {
                // No match leaves info null, so the method returns null rather than throwing.
                info = this.regexHandlers
                    .AsParallel()
                    .FirstOrDefault(r => r.MatchExpression.IsMatch(args.Url));
            }

            // getting the factory of a HandlerInfo will return a new instance of the type the HandlerInfo represents
            return info?.Factory(args);
        }

        /// <summary>
        /// Lazily yields each non-abstract type that carries at least one URL attribute; it does
        /// not check the handler interface, which ValidateAttributes does next. A type that fails
        /// to load makes GetTypes throw and aborts construction.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<PageFreePageInfo> FindAllPageFreePages(Assembly assembly)
        {
            // visit each type in the assembly
            foreach (var type in assembly.GetTypes())
            {
                // skip abstract classes, since they can't be instantiated
                if (type.IsAbstract)
                    continue;

                var info = new PageFreePageInfo
                {
                    PageType = type,
                    CanonicalUrlAttribute = type.GetCustomAttribute<CanonicalUrlAttribute>(),
                    AlternateUrlAttributes = type.GetCustomAttributes<AlternateUrlAttribute>().ToArray(),
                    RegexUrlAttributes = type.GetCustomAttributes<RegexUrlAttribute>().ToArray()
                };

                if (info.CanonicalUrlAttribute != null || info.AlternateUrlAttributes.Length > 0 || info.RegexUrlAttributes.Length > 0)
                {
                    yield return info;
                }
            }
        }
        /// <summary>
        /// Checks, in order, the handler interface, unique canonical URLs, alternate URLs, then
        /// regex syntax, throwing InvalidOperationException at the first violation.
        /// </summary>
        private static void ValidateAttributes(System.Collections.Generic.IEnumerable<PageFreePageInfo> pages)
        {
            // each page type must implement IHttpHandler
            foreach (var page in pages)
            {
                if (!typeof(IHttpHandler).IsAssignableFrom(page.PageType))
                    throw new InvalidOperationException(page.PageType.FullName + " does not implement IHttpHandler.");
            }

            // each canonical URL needs to be unique (case-insensitive)
            var canonicalUrls = new System.Collections.Generic.Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            foreach (var page in pages)
            {
                if (page.CanonicalUrlAttribute != null)
                {
                    // Example: canonical "/Home" on one page and "/home" on another collide,
                    // because the comparer ignores case.
                    if (canonicalUrls.ContainsKey(page.CanonicalUrlAttribute.CanonicalUrl))
                        throw new InvalidOperationException($"Canonical URL {page.CanonicalUrlAttribute.CanonicalUrl} has already been associated with {canonicalUrls[page.CanonicalUrlAttribute.CanonicalUrl].FullName}");

                    canonicalUrls.Add(page.CanonicalUrlAttribute.CanonicalUrl, page.PageType);
                }
            }

            // each alternate URL has to be unique and not overlap with any canonical URLs
            var alternateUrls = new System.Collections.Generic.Dictionary<string, PageFreePageInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var page in pages)
            {
                foreach (var alt in page.AlternateUrlAttributes)
                {
                    if (canonicalUrls.ContainsKey(alt.AlternateUrl))
                        throw new InvalidOperationException($"Alternate URL {alt.AlternateUrl} is already the canonical URL for {canonicalUrls[alt.AlternateUrl].FullName}");

                    if (alternateUrls.ContainsKey(alt.AlternateUrl))
                        throw new InvalidOperationException($"Alternate URL {alt.AlternateUrl} is already an alternate URL for {alternateUrls[alt.AlternateUrl].PageType.FullName}");

                    // A redirecting alternate needs a canonical URL on the same page as its
                    // target; a None redirect does not, since it serves the page directly.
                    if (alt.RedirectType != RedirectType.None && page.CanonicalUrlAttribute == null)
                        throw new InvalidOperationException($"Alternate URL {alt.AlternateUrl} has no canonical URL on {page.PageType.FullName} to redirect to");

                    alternateUrls.Add(alt.AlternateUrl, page);
                }
            }

            // Syntax check only: FullExpression is parsed with default options, not the ones
            // RegexHandlerInfo uses, and any parse error is rethrown with the page name and the
            // original as inner exception.
            foreach (var page in pages)
            {
                foreach (var regexUrlAttr in page.RegexUrlAttributes)
                {
                    try
                    {
                        // ReSharper disable once ObjectCreationAsStatement
                        new Regex(regexUrlAttr.FullExpression); // create a Regex just to validate it
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidOperationException($"Could not parse Regex URL {regexUrlAttr.FullExpression} on {page.PageType.FullName}: {ex.Message}", ex);
                    }
                }
            }
        }
    }
}

/*
 * Binds request values to handler properties marked with HttpArgumentAttribute, and builds URLs
 * for handler types from named arguments. Each handler type gets one HttpArgumentPage, created on
 * first use and cached in a concurrent dictionary. The page holds the type's canonical URL and one
 * compiled setter per argument name. InitializeArguments decodes each argument through its
 * attribute and assigns non-null results. BuildUrl encodes the given pairs through the same
 * attributes into a PageFreeUrlBuilder. Both paths share the cache, so whichever runs first builds
 * the page.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Web;
using Privobex.Web.PageFree;

namespace Privobex.Web.HttpArgs
{
    public static class HttpArgumentProvider
    {
        /// <summary>
        /// Under contention GetOrAdd may run the factory more than once for a type, but only one
        /// page is stored and returned.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, HttpArgumentPage> PageTypes
            = new ConcurrentDictionary<Type, HttpArgumentPage>();
        /// <summary>
        /// Held in a field so every GetOrAdd call reuses one delegate instance.
        /// </summary>
        private static readonly Func<Type, HttpArgumentPage> AddPage = t => new HttpArgumentPage(t);

        public static void InitializeArguments(IHttpHandler handler, HttpContext context)
        {
            if (handler == null)
                throw new ArgumentNullException("handler");
            if (context == null)
                throw new ArgumentNullException("context");

            // The cache is keyed by the runtime type, so a derived handler gets its own page,
            // including its inherited arguments.
            PageTypes.GetOrAdd(handler.GetType(), AddPage).InitializeArguments(handler, context);
        }
        public static string BuildUrl<TPage>() where TPage : IHttpHandler, new()
        {
            // With no arguments the canonical URL is returned as is; it is null when the type has
            // neither URL attribute.
            return GetPage<TPage>().CanonicalUrl;
        }
        public static string BuildUrl<TPage>(KeyValuePair<string, object> arg) where TPage : IHttpHandler, new()
        {
            return GetPage<TPage>().BuildUrl(arg);
        }
        public static string BuildUrl<TPage>(KeyValuePair<string, object> arg1, KeyValuePair<string, object> arg2) where TPage : IHttpHandler, new()
        {
            return GetPage<TPage>().BuildUrl(arg1, arg2);
        }
        public static string BuildUrl<TPage>(KeyValuePair<string, object> arg1, KeyValuePair<string, object> arg2, KeyValuePair<string, object> arg3) where TPage : IHttpHandler, new()
        {
            return GetPage<TPage>().BuildUrl(arg1, arg2, arg3);
        }
        public static string BuildUrl<TPage>(KeyValuePair<string, object> arg1, KeyValuePair<string, object> arg2, KeyValuePair<string, object> arg3, KeyValuePair<string, object> arg4) where TPage : IHttpHandler, new()
        {
            return GetPage<TPage>().BuildUrl(arg1, arg2, arg3, arg4);
        }
        public static string BuildUrl<TPage>(params KeyValuePair<string, object>[] arguments) where TPage : IHttpHandler, new()
        {
            return GetPage<TPage>().BuildUrl(arguments);
        }
        
        private static HttpArgumentPage GetPage<TPage>() where TPage : IHttpHandler, new()
        {
            return PageTypes.GetOrAdd(typeof(TPage), AddPage);
        }

        public static IEnumerable<HttpArgumentInfo> GetArguments(Type handlerType)
        {
            foreach(var property in GetAllProperties(handlerType))
            {
                yield return new HttpArgumentInfo(property.Key, property.Value);
            }
        }
        /// <summary>
        /// Walks from the given type up its base chain, stopping before object. This is needed
        /// because GetProperties on a derived type does not return private properties of its base
        /// types.
        /// </summary>
        private static Dictionary<PropertyInfo, HttpArgumentAttribute> GetAllProperties(Type type)
        {
            var properties = new Dictionary<PropertyInfo, HttpArgumentAttribute>(new PropertyInfoComparer());

            while (type != typeof(object) && type != null)
            {
                foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var attribute = property.GetCustomAttribute<HttpArgumentAttribute>();
                    if (attribute!=null)
                    {
                        // The same inherited property can be reflected from both a derived and a
                        // base type. The comparer treats both as one key, so the later hit
                        // overwrites the entry rather than adding a duplicate.
                        properties[property] = attribute;
                    }
                }
                type = type.BaseType;
            }
            return properties;
        }

        /// <summary>
        /// PropertyInfo objects for one property, obtained through different reflected types, are
        /// not equal by default, so equality here uses declaring type and name. Hashing by name
        /// alone stays consistent, because equal items share a name.
        /// </summary>
        private sealed class PropertyInfoComparer : IEqualityComparer<PropertyInfo>
        {
            public bool Equals(PropertyInfo x, PropertyInfo y)
            {
                if (x == null)
                    return y == null;
                if (y == null)
                    return false;
                return x.DeclaringType == y.DeclaringType && x.Name == y.Name;
            }

            public int GetHashCode(PropertyInfo obj)
            {
                if (obj == null)
                    return 0;
                return obj.Name.GetHashCode();
            }
        }

        private sealed class HttpArgumentPage
        {
            private Dictionary<string, Argument> argBuilders = new Dictionary<string, Argument>(StringComparer.OrdinalIgnoreCase);

            public HttpArgumentPage(Type handlerType)
            {
                // CanonicalUrlAttribute takes precedence over RegexUrlAttribute's RootUrl; with
                // neither, CanonicalUrl stays null.
                var canonicalUrlAttr = handlerType.GetCustomAttribute<CanonicalUrlAttribute>();
                if (canonicalUrlAttr != null)
                {
                    this.CanonicalUrl = canonicalUrlAttr.CanonicalUrl;
                }
                else
                {
                    var regexUrlAttr = handlerType.GetCustomAttribute<RegexUrlAttribute>();
                    if (regexUrlAttr != null)
                    {
                        this.CanonicalUrl = regexUrlAttr.RootUrl;
                    }
                }

                // Names are grouped case-insensitively and only the first property of each group
                // is kept. Properties whose names differ only in case therefore yield one
                // argument, chosen by GetAllProperties' enumeration order. The keys are interned.
                this.argBuilders = GetArguments(handlerType)
                    .GroupBy(a => a.Name, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(
                        g => string.Intern(g.Key),
                        g =>
                        {
                            var arg = g.First();
                            return new Argument(arg);
                        }
                    );
            }

            public string CanonicalUrl { get; private set; }
            /// <summary>
            /// Each BuildUrl overload starts a fresh builder from CanonicalUrl and encodes the
            /// pairs in the order given.
            /// </summary>
            public string BuildUrl(KeyValuePair<string, object> arg)
            {
                var urlBuilder = new PageFreeUrlBuilder(this.CanonicalUrl);
                EncodeArgument(arg, urlBuilder);
                return urlBuilder.ToString();
            }
            public string BuildUrl(KeyValuePair<string, object> arg1, KeyValuePair<string, object> arg2)
            {
                var urlBuilder = new PageFreeUrlBuilder(this.CanonicalUrl);
                EncodeArgument(arg1, urlBuilder);
                EncodeArgument(arg2, urlBuilder);
                return urlBuilder.ToString();
            }
            public string BuildUrl(KeyValuePair<string, object> arg1, KeyValuePair<string, object> arg2, KeyValuePair<string, object> arg3)
            {
                var urlBuilder = new PageFreeUrlBuilder(this.CanonicalUrl);
                EncodeArgument(arg1, urlBuilder);
                EncodeArgument(arg2, urlBuilder);
                EncodeArgument(arg3, urlBuilder);
                return urlBuilder.ToString();
            }
            public string BuildUrl(KeyValuePair<string, object> arg1, KeyValuePair<string, object> arg2, KeyValuePair<string, object> arg3, KeyValuePair<string, object> arg4)
            {
                var urlBuilder = new PageFreeUrlBuilder(this.CanonicalUrl);
                EncodeArgument(arg1, urlBuilder);
                EncodeArgument(arg2, urlBuilder);
                EncodeArgument(arg3, urlBuilder);
                EncodeArgument(arg4, urlBuilder);
                return urlBuilder.ToString();
            }
            public string BuildUrl(KeyValuePair<string, object>[] args)
            {
                var urlBuilder = new PageFreeUrlBuilder(this.CanonicalUrl);
                // A null array throws here.
                foreach (var arg in args)
                    EncodeArgument(arg, urlBuilder);
                return urlBuilder.ToString();
            }
            /// <summary>
            /// A null decode result, such as an optional argument that is absent, leaves the
            /// property untouched, so any default set by the handler survives.
            /// </summary>
            public void InitializeArguments(IHttpHandler handler, HttpContext context)
            {
                foreach (var arg in this.argBuilders)
                {
                    var value = arg.Value.Attribute.Decode(arg.Key, arg.Value.ArgumentType, context);
                    if (value != null)
                        arg.Value.SetValue(handler, value);
                }
            }

            private void EncodeArgument(KeyValuePair<string, object> arg, PageFreeUrlBuilder urlBuilder)
            {
                // A name that is not one of the page's arguments yields null and is rejected, so
                // URLs can only carry declared arguments.
                var argInfo = this.argBuilders.GetValueOrDefault(arg.Key);
                if (argInfo == null)
                    throw new HttpArgumentException(arg.Key, "Invalid argument.");

                argInfo.Attribute.Encode(arg.Key, arg.Value, urlBuilder);
            }

            /// <summary>
            /// Pairs an argument's attribute and target type with a compiled setter.
            /// </summary>
            private sealed class Argument
            {
                public Argument(HttpArgumentInfo arg)
                {
                    this.Attribute = arg.Attribute;

                    // Compiles (page, value) => ((DeclaringType)page).Property =
                    // (ArgumentType)value once per argument, so each request sets values without
                    // reflection. A handler or value of the wrong type makes the conversion throw.
                    var pageParam = Expression.Parameter(typeof(object));
                    var valueParam = Expression.Parameter(typeof(object));
                    this.SetValue =
                        Expression.Lambda<Action<object,object>>(
                            Expression.Assign(
                                Expression.Property(
                                    Expression.Convert(
                                        pageParam,
                                        arg.Property.DeclaringType
                                    ),
                                    arg.Property
                                ),
                                Expression.Convert(
                                    valueParam,
                                    arg.ArgumentType
                                )
                            ),
                            pageParam,
                            valueParam
                        ).Compile();
                    this.ArgumentType = arg.ArgumentType;
                }
                public HttpArgumentAttribute Attribute { get; private set; }
                public Action<object, object> SetValue { get; private set; }
                public Type ArgumentType { get; private set; }
            }
        }
    }
}

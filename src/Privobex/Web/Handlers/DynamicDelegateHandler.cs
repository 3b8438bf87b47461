/*
 * Turns static methods, or instance methods on types that hold no state, into URLs under BaseUrl,
 * and turns those URLs back into HTTP handlers. GetDelegateUrl checks a delegate, records
 * ProcessRequestDelegate methods in a shared dictionary and joins the encoded assembly, type and
 * method names into a path. GetHttpHandler reverses this. A single segment is a one-shot cached
 * Action<HttpContext>; three or more segments are decoded, loaded by reflection, checked again and
 * wrapped in a delegating or JSON handler. A method without AjaxMethodAttribute resolves only
 * after GetDelegateUrl has registered it in this process.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Text;
using System.Text.RegularExpressions;
using Privobex.Web.Handlers;
using Privobex.Web;

namespace Privobex.Web.Handlers
{
    internal sealed class DynamicDelegateHandler : Handler
    {
        internal static DynamicDelegateHandler Instance = new DynamicDelegateHandler();
        /// <summary>
        /// Keys are methods registered through GetDelegateUrl as ProcessRequestDelegate; the value
        /// is always true and only key presence is read.
        /// </summary>
        private static readonly ConcurrentDictionary<MethodInfo, bool> processRequestMethods = new ConcurrentDictionary<MethodInfo, bool>();

        static class PathEncoding
        {
            /// <summary>
            /// Matches an escape only after Decode has turned the surrounding underscores into
            /// spaces, so "_0x2f_" is seen as " 0x2f ".
            /// </summary>
            private static Regex escapedRegex = new Regex(@" 0x(?<hex>[0-9a-f][0-9a-f]) ", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            private static char[] INVALID_CHARS = { '\"', '<', '>', '%', '\\', '^', '[', ']', '`', '$', ';', '/', '?', ':', '@', '=', '&', '#', '*', '_' };

            public static string Decode(string val)
            {
                // Underscores become spaces first, so encoded spaces come back and escapes become
                // matchable: "a_0x2f_b" gives "a 0x2f b", then "a/b".
                return escapedRegex.Replace(val.Replace('_', ' '), DecodeMatch);
            }
            public static string Encode(string val)
            {
                // Text that already looks like an escape is protected. " 0x41 " becomes " 0 0x78
                // 41 ", is encoded as "_0_0x78_41_", and decodes back to " 0x41 " because only "
                // 0x78 " matches.
                if (escapedRegex.IsMatch(val))
                    val = escapedRegex.Replace(val, @" 0 0x78 ${hex} ");

                var encodedValue = new StringBuilder();

                foreach (char chr in val)
                {
                    // Underscore is in this set, so a literal "_" becomes "_0x5f_" and is not
                    // mistaken for an encoded space on decode.
                    if (new string(INVALID_CHARS).IndexOf(chr) != -1)
                        encodedValue.Append(EncodeChar(chr));
                    else if (chr == ' ')
                        encodedValue.Append('_');
                    else
                        encodedValue.Append(chr);
                }

                return encodedValue.ToString();
            }

            private static string EncodeChar(char chr)
            {
                // Every listed character is between 0x22 and 0x7f, so the unpadded hex always has
                // exactly the two digits the regex needs.
                return string.Format("_0x{0}_", Convert.ToInt32(chr).ToString("x"));
            }
            private static string DecodeMatch(Match match)
            {
                return Convert.ToChar(Convert.ToInt32(match.Groups["hex"].Value, 16)).ToString();
            }
        }

        private DynamicDelegateHandler()
        {
            // Sets the static BaseUrl once, when the static Instance field is initialized.
            BaseUrl = "/0x44/";
        }

        internal static string BaseUrl { get; set; }

        internal static string GetDelegateUrl(Delegate del)
        {
            if (del == null)
                throw new ArgumentNullException("del");
            if (!IsActuallyStaticMethod(del.Method))
                throw new ArgumentException(del.Method.Name + " is not a static method.");
            if (!(del is ProcessRequestDelegate) && del.Method.GetCustomAttribute<AjaxMethodAttribute>() == null)
                throw new ArgumentException(del.Method.Name + " is not a ProcessRequestDelegate and does not have an AjaxMethod attribute.");
            if (del is ProcessRequestDelegate)
                processRequestMethods[del.Method] = true;

            return GetDelegateUrlStatic(del);
        }

        /// <summary>
        /// An instance method counts as static when its type derives directly from object and
        /// declares no instance fields or properties, so a freshly created instance carries no
        /// state.
        /// </summary>
        internal static bool IsActuallyStaticMethod(MethodInfo method)
        {
            if (method.IsStatic)
                return true;

            var declType = method.DeclaringType;
            if (declType.BaseType != typeof(object))
                return false;
            if (declType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Length > 0)
                return false;
            if (declType.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Length > 0)
                return false;


            return true;
        }

        private static string GetDelegateUrlStatic(Delegate del)
        {
            // A generic type is written as its definition's full name, then each argument's full
            // name, separated by ':', e.g. "Ns.Box`1:System.Int32". Encoding escapes ':' and
            // decoding restores it for the split in GetHttpHandler.
            var typeName = del.Method.DeclaringType.IsGenericType
                ? del.Method.DeclaringType.GetGenericTypeDefinition().FullName + ":" + string.Join(":", from t in del.Method.DeclaringType.GetGenericArguments() select t.FullName)
                : del.Method.DeclaringType.FullName;

            // Produces "/" + trimmed BaseUrl + "/" + assembly + "/" + type + "/" + method.
            return "/" + string.Join(
                "/",
                BaseUrl.Trim('/'),
                PathEncoding.Encode(del.Method.DeclaringType.Assembly.GetName().Name),
                PathEncoding.Encode(typeName),
                PathEncoding.Encode(del.Method.Name)
            );
        }

        public override IHttpHandler GetHttpHandler(GetHandlerParams args)
        {
            if (!args.Url.StartsWith(BaseUrl))
                return null;

            var argParts = args.Url.Substring(BaseUrl.Length).Trim('/').Split('/');
            // One segment is a cache key. The entry is removed on lookup, so it serves one request
            // only.
            if (argParts.Length == 1)
            {
                var del = args.Context.Cache.Get(argParts[0]) as Action<HttpContext>;
                if (del == null)
                    return null;

                args.Context.Cache.Remove(argParts[0]);

                return new DelegatingHttpHandler(del, false);
            }

            // Two segments are rejected; segments after the third are ignored.
            if (argParts.Length < 3)
                throw new InvalidOperationException("Invalid delegate URL: " + args.Url);

            var assemblyName = PathEncoding.Decode(argParts[0]);
            var typeName = PathEncoding.Decode(argParts[1]);
            var methodName = PathEncoding.Decode(argParts[2]);

            var assembly = Assembly.Load(new AssemblyName(assemblyName));
            Type type;
            if (typeName.Contains(":"))
            {
                var typeNames = typeName.Split(':');
                // Each type argument is looked up in the same assembly first, then through
                // Type.GetType, which throws if the type is still not found.
                type = assembly.GetType(typeNames[0], true).MakeGenericType(typeNames.Skip(1).Select(n => assembly.GetType(n) ?? Type.GetType(n, true)).ToArray());
            }
            else
            {
                type = assembly.GetType(typeName, true);
            }

            // GetMethod looks up by name only, so overloads sharing that name make it throw
            // AmbiguousMatchException.
            var method = type.GetMethod(methodName, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // Repeats the rules from GetDelegateUrl, so a URL reaches only stateless-static
            // methods that carry AjaxMethodAttribute or were registered earlier.
            if (method == null || !IsActuallyStaticMethod(method) || (method.GetCustomAttribute<AjaxMethodAttribute>() == null && !processRequestMethods.ContainsKey(method)))
                throw new InvalidOperationException("Cannot find specified method.");

            var parameters = method.GetParameters();
            if (parameters.Length == 1 && parameters[0].ParameterType == typeof(HttpContext))
            {
                Action<HttpContext> action;
                // A new instance is acceptable here because IsActuallyStaticMethod has already
                // ruled out instance state.
                if(!method.IsStatic)
                    action = (Action<HttpContext>)Delegate.CreateDelegate(typeof(Action<HttpContext>), SlimActivator.CreateInstance(type), method);
                else
                    action = (Action<HttpContext>)Delegate.CreateDelegate(typeof(Action<HttpContext>), method);

                return new DelegatingHttpHandler(action, false);
            }
            else if (method.GetCustomAttribute<AjaxMethodAttribute>() != null)
            {
                // AjaxMethod methods with any other signature are served as JSON.
                return new JsonDataHttpHandler(method);
            }
            else
                throw new InvalidOperationException("Invalid delegate URL: " + args.Url);
        }

        /// <summary>
        /// Only the path prefix is checked; whether the rest of the URL resolves is not.
        /// </summary>
        internal static bool IsDelegated(HttpContext ctx)
        {
            return ctx.Request.Path.StartsWith(BaseUrl);
        }
    }
}

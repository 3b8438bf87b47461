/*
 * Invokes one reflected method per request and writes its return value as JSON. Parameters are
 * filled by name, ignoring case, from form fields and then query-string values, and each text is
 * converted to the parameter type. Parameters with no matching value take the parameter's
 * DefaultValue. Instance methods run on a newly created object of the declaring type. Output is
 * gzip-compressed when Accept-Encoding mentions gzip, and void methods write nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using Privobex.Licensing;
using Newtonsoft.Json;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;

namespace Privobex.Web.Handlers
{
    internal sealed class JsonDataHttpHandler : IHttpHandler, ILicenseable, IDelegatingHttpHandler
    {
        /// <summary>
        /// Matches a backslash and the single character after it. Lazy delays building the regex
        /// until a quoted string is first unescaped.
        /// </summary>
        private static readonly Lazy<Regex> StringEscapeRegex = new Lazy<Regex>(() => new Regex(@"\\(?<1>.)", RegexOptions.Compiled | RegexOptions.ExplicitCapture));
        private MethodInfo method;

        public JsonDataHttpHandler(MethodInfo method)
        {
            if (method == null)
                throw new ArgumentNullException(nameof(method));
            this.method = method;
        }

        /// <summary>
        /// A license is required unless the method or its declaring type carries
        /// LicenseNotRequiredAttribute.
        /// </summary>
        public bool LicenseRequired => (method.GetCustomAttribute<LicenseNotRequiredAttribute>() ?? method.DeclaringType.GetCustomAttribute<LicenseNotRequiredAttribute>())  == null;
        bool IHttpHandler.IsReusable => false;
        MethodInfo IDelegatingHttpHandler.Method => this.method;

        void IHttpHandler.ProcessRequest(HttpContext context)
        {
            object controller = null;
            if (!method.IsStatic)
                controller = SlimActivator.CreateInstance(method.DeclaringType);

            var paramInfos = method.GetParameters();
            // Only an exact "application/json" value is rejected. A content type with a charset
            // suffix falls through to form and query parsing.
            if (context.Request.ContentType == "application/json")
                throw new NotSupportedException("JSON request bodies are not supported.");

            // otherwise it's "data" format
            var args = paramInfos
                .Select(p => new { p.Name, p.ParameterType, DefaultValue=p.DefaultValue })
                .GroupJoin(ExtractArguments(context.Request), p => p.Name, a => a.Key, (p, a) => a.Any() ? ConvertText(a.First().Value, p.ParameterType) : p.DefaultValue, StringComparer.OrdinalIgnoreCase)
                .ToArray();

            // args holds one value per parameter in declaration order, taken from the first
            // matching argument. Form pairs come before query pairs, so a parameter id with form
            // id=5 and query ID=7 receives 5, converted to the parameter type.
            var result = method.Invoke(controller, args);
            // The response is cleared and rewritten only when the method returns a value; a void
            // method leaves the response as it was.
            if (method.ReturnType != typeof(void))
            {
                context.Response.Clear();
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.ContentEncoding = Encoding.UTF8;
                context.Response.ContentType = "application/json";

                var acceptEncoding = context.Request.Headers["Accept-Encoding"] ?? string.Empty;
                // This is a plain substring test, so any Accept-Encoding header containing "gzip"
                // turns on compression.
                if (acceptEncoding.IndexOf("gzip", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    context.Response.AppendHeader("Content-Encoding", "gzip");
                    // UTF8Encoding(false) keeps a byte-order mark out of the compressed body.
                    // Disposing the writer and the GZipStream flushes the last compressed block.
                    using (var gzip = new GZipStream(context.Response.OutputStream, CompressionMode.Compress))
                    using (var writer = new StreamWriter(gzip, new UTF8Encoding(false)))
                    {
                        JsonSerializer.CreateDefault().Serialize(writer, result);
                    }
                }
                else
                {
                    JsonSerializer.CreateDefault().Serialize(context.Response.Output, result);
                }
            }
        }

        /// <summary>
        /// Form pairs come first, then query-string pairs. Keys from both sources are kept, and the
        /// caller takes the first pair for each name.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> ExtractArguments(HttpRequest request)
        {
            var formKeys = request.Form.AllKeys.Select(k => new KeyValuePair<string, string>(k, request.Form[k]));
            var queryKeys = request.QueryString.AllKeys.Select(k => new KeyValuePair<string, string>(k, request.QueryString[k]));
            return formKeys.Concat(queryKeys);
        }
        /// <summary>
        /// Only text that starts and ends with a double quote is unescaped: the quotes are dropped,
        /// \n and \r become a newline and a carriage return, and any other escaped character stands
        /// for itself. For example, a quoted x\ty gives xty. The text null yields null, while null
        /// text, one-character text and unquoted text come back unchanged.
        /// </summary>
        private static string UnescapeText(string text)
        {
            if (text == null || text.Length < 2)
                return text;
            if (text == "null")
                return null;

            if (text[0] == '"' && text[text.Length - 1] == '"')
            {
                var unquoted = text.Substring(1, text.Length - 2);

                return StringEscapeRegex.Value.Replace(
                    unquoted,
                    m => ((AH.ISwitch<string>)AH.Switch<string, string>(m.Groups[1].Value)
                        .Case("n", "\n")
                        .Case("r", "\r")
                        .Default((string)null))
                        .End() ?? m.Groups[1].Value

                );
            }

            return text;
        }
        /// <summary>
        /// String parameters go through UnescapeText. Other types use Convert.ChangeType on the
        /// nullable's underlying type, so "42" for an int? parameter gives 42 and null text gives
        /// null.
        /// </summary>
        private static object ConvertText(string text, Type type)
        {
            if (type == typeof(string))
                return UnescapeText(text);
            if (text == null)
                return null; // null coalesce will happen elsewhere

            var target = Nullable.GetUnderlyingType(type) ?? type;
            return Convert.ChangeType(text, target);
        }
    }
}

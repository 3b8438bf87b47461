/*
 * Fills a text template with values read from the public properties of objects supplied at render
 * time. Loading splits the template once into literal text and named placeholders written as
 * $[name]. Rendering walks these pieces in order, copying literals and, for each placeholder,
 * writing the same-named property of each replacement object. Property writers are compiled
 * expression trees cached per type in a shared dictionary, so reflection and compilation happen
 * once per type. A property's declared type decides how it is written: simple controls, writer
 * delegates and web controls render themselves, and any other value is HTML-encoded text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Linq.Expressions;

namespace Privobex.Web.Controls
{
    public sealed class FauxMasterPage
    {
        /// <summary>
        /// Template pieces in source order. They are set once at construction and never changed, so
        /// one loaded instance can be rendered many times.
        /// </summary>
        private readonly PageFragment[] pageFragments;

        private FauxMasterPage(PageFragment[] pageFragments)
        {
            this.pageFragments = pageFragments;
        }

        public static FauxMasterPage Load(TextReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            return new FauxMasterPage(LoadPage(reader));
        }
        public static FauxMasterPage Load(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            // No using block wraps this reader, so closing the stream is left to the caller.
            return new FauxMasterPage(LoadPage(new StreamReader(stream)));
        }
        public static FauxMasterPage Load(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("fileName");

            // The file is closed once LoadPage returns, which is safe because LoadPage reads the
            // whole text up front.
            using (var fs = File.OpenText(fileName))
            {
                return new FauxMasterPage(LoadPage(fs));
            }
        }
        public static FauxMasterPage LoadResource(Assembly assembly, string resourceName)
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");
            if (String.IsNullOrEmpty(resourceName))
                throw new ArgumentNullException("resourceName");

            // Matches by case-insensitive suffix, so "Page.html" finds "Some.Namespace.Page.html",
            // and the leading dot keeps it from matching "MyPage.html". If several names match,
            // the first one returned wins.
            var name = assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n.EndsWith("." + resourceName, StringComparison.OrdinalIgnoreCase));

            if (name == null)
                throw new ArgumentException(string.Format("Resource {0} not found.", resourceName));

            using (var stream = assembly.GetManifestResourceStream(name))
            {
                return FauxMasterPage.Load(stream);
            }
        }

        public void Render(HtmlTextWriter writer, object replacements)
        {
            // A null argument becomes a one-element array holding null, which passes the null
            // check below and is skipped by each placeholder.
            this.Render(writer, new[] { replacements });
        }
        /// <summary>
        /// With several replacement objects, a placeholder is written once for every object that
        /// has a matching property, in argument order. For example, two objects that both have
        /// Title output both titles.
        /// </summary>
        public void Render(HtmlTextWriter writer, params object[] replacements)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (replacements == null)
                throw new ArgumentNullException("replacements");

            foreach (var fragment in this.pageFragments)
            {
                fragment.WriteHtml(writer, replacements);
            }
        }

        /// <summary>
        /// Example: "a$[X]b" yields literal "a", placeholder X and literal "b". The lastIndex check
        /// means two adjacent placeholders get no empty literal between them.
        /// </summary>
        private static PageFragment[] LoadPage(TextReader reader)
        {
            var fragments = new List<PageFragment>();

            var lastIndex = 0;
            var content = reader.ReadToEnd();
            foreach (Match match in ReplaceRegex.Matches(content))
            {
                if (lastIndex < match.Index)
                {
                    fragments.Add(new LiteralPageFragment(content.Substring(lastIndex, match.Index - lastIndex)));
                }

                fragments.Add(new DynamicPageFragment(match.Groups[1].Value));
                // Moves past the whole $[...] token so the next literal starts right after the
                // closing bracket.
                lastIndex = match.Index + match.Length;
            }

            if (lastIndex < content.Length)
            {
                // WRITE THE REST
                fragments.Add(new LiteralPageFragment(content.Substring(lastIndex)));
            }

            return fragments.ToArray();
        }

        /// <summary>
        /// Builds a delegate equivalent to (obj, w) =&gt; RenderX(((DeclaringType)obj).Property,
        /// w). The Render method is chosen by the property's type, checked in the order below, and
        /// the first match wins. A Control property whose type also implements ISimpleControl
        /// therefore goes through RenderSimpleControl.
        /// </summary>
        private static Action<object, HtmlTextWriter> GetPropertyWriter(PropertyInfo property)
        {
            var objectType = property.DeclaringType;
            var propertyType = property.PropertyType;

            MethodInfo writeMethod;

            if (typeof(ISimpleControl).IsAssignableFrom(propertyType))
            {
                writeMethod = typeof(FauxMasterPage).GetMethod("RenderSimpleControl", BindingFlags.Static | BindingFlags.NonPublic);
            }
            else if (propertyType == typeof(Action<HtmlTextWriter>))
            {
                writeMethod = typeof(FauxMasterPage).GetMethod("RenderDirectWriter", BindingFlags.Static | BindingFlags.NonPublic);
            }
            else if (propertyType == typeof(System.Web.UI.Control) || propertyType.IsSubclassOf(typeof(System.Web.UI.Control)))
            {
                writeMethod = typeof(FauxMasterPage).GetMethod("RenderControl", BindingFlags.Static | BindingFlags.NonPublic);
            }
            else
            {
                // Expression.Call needs each argument type to fit its parameter, so closing the
                // generic method over the property's own type accepts any remaining property type.
                writeMethod = typeof(FauxMasterPage).GetMethod("RenderEncoded", BindingFlags.Static | BindingFlags.NonPublic)
                    .MakeGenericMethod(propertyType);
            }

            var pObj = Expression.Parameter(typeof(object));
            var pHtmlWriter = Expression.Parameter(typeof(HtmlTextWriter));

            // The object parameter is cast to the declaring type before the property is read. This
            // works for instances of derived types too, since DeclaringType may be a base class.
            return Expression.Lambda<Action<object, HtmlTextWriter>>(
                Expression.Call(
                    writeMethod,
                    Expression.Property(
                        Expression.Convert(pObj, objectType),
                        property
                    ),
                    pHtmlWriter
                ),
                pObj,
                pHtmlWriter
            ).Compile();
        }

        private static void RenderSimpleControl(ISimpleControl control, HtmlTextWriter writer)
        {
            if (control == null)
                return;

            control.WriteHtml(writer);
        }
        private static void RenderDirectWriter(Action<HtmlTextWriter> method, HtmlTextWriter writer)
        {
            if (method == null)
                return;

            method(writer);
        }
        private static void RenderControl(System.Web.UI.Control control, HtmlTextWriter writer)
        {
            if (control == null) return;

            control.RenderControl(writer);
        }
        private static void RenderEncoded<T>(T value, HtmlTextWriter writer)
        {
            // Null writes an empty value. Anything else is converted with ToString and then
            // HTML-encoded, so markup inside plain values appears as text.
            writer.Write(HttpUtility.HtmlEncode(value == null ? null : value.ToString()));
        }

        /// <summary>
        /// Maps each object type to its property writers, keyed by property name. Readers use it
        /// without the lock, while writers replace the whole dictionary with an updated copy under
        /// the lock. Because the dictionary is never mutated in place, a reader never sees it
        /// mid-change.
        /// </summary>
        private static Dictionary<Type, Dictionary<string, Action<object, HtmlTextWriter>>> lookup = new Dictionary<Type, Dictionary<string, Action<object, HtmlTextWriter>>>();
        /// <summary>
        /// Matches $[name], where name is one or more characters that are neither "]" nor
        /// whitespace. ExplicitCapture leaves group 1 as the only capture.
        /// </summary>
        private static readonly Regex ReplaceRegex = new Regex(@"\$\[(?<1>[^\]\s]+)\]", RegexOptions.Compiled | RegexOptions.ExplicitCapture);
        private static readonly object lookupStateLock = new object();
        /// <summary>
        /// Two threads missing the same type at once both build writers, and the later copy wins
        /// with equivalent writers. Assigning through the indexer means a property name that
        /// appears twice keeps the later writer instead of throwing.
        /// </summary>
        private static Dictionary<string, Action<object, HtmlTextWriter>> GetPropertyAccessors(Type objectType)
        {
            var propertyWriters = lookup.GetValueOrDefault(objectType);
            if (propertyWriters == null)
            {
                var props = objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                propertyWriters = new Dictionary<string, Action<object, HtmlTextWriter>>(props.Length);
                foreach (var prop in props)
                {
                    propertyWriters[prop.Name] = GetPropertyWriter(prop);
                }

                lock (lookupStateLock)
                {
                    lookup = new Dictionary<Type, Dictionary<string, Action<object, HtmlTextWriter>>>(lookup)
                    {
                        [objectType] = propertyWriters
                    };
                }
            }
            return propertyWriters;
        }

        /// <summary>
        /// One piece of the parsed template, which writes itself given the replacement objects.
        /// </summary>
        private abstract class PageFragment
        {
            public abstract void WriteHtml(HtmlTextWriter writer, object[] replacements);
        }
        private sealed class LiteralPageFragment : PageFragment
        {
            private readonly string text;

            public LiteralPageFragment(string text)
            {
                this.text = text;
            }

            public override void WriteHtml(HtmlTextWriter writer, object[] replacements)
            {
                writer.Write(this.text);
            }
        }
        private sealed class DynamicPageFragment : PageFragment
        {
            private readonly string name;
            public DynamicPageFragment(string name)
            {
                this.name = name;
            }

            /// <summary>
            /// Property names match case-sensitively. An object without a public instance property
            /// of this name contributes nothing, so an unmatched placeholder renders as empty text.
            /// </summary>
            public override void WriteHtml(HtmlTextWriter writer, object[] replacements)
            {
                foreach (var obj in replacements)
                {
                    if (obj == null)
                        continue;

                    var action = GetPropertyAccessors(obj.GetType()).GetValueOrDefault(this.name);
                    if (action != null)
                    {
                        action(obj, writer);
                    }
                }
            }
        }
    }
}

// Stand-in for the outside SDK library's JavaScript helpers (PrivobexLib.Util.JavaScript) and
// SlimActivator, as the web framework calls them.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Privobex
{
    public static partial class PrivobexLib
    {
        public static partial class Util
        {
            public static class JavaScript
            {
                public static void WriteJson(TextWriter writer, object value)
                {
                    if (writer == null)
                        throw new ArgumentNullException(nameof(writer));
                    JsonSerializer.CreateDefault().Serialize(writer, value);
                }
                public static string ToJson(object value) => JsonConvert.SerializeObject(value);
                /// <summary>
                /// Returns a value that is written into JSON as it stands (a script expression).
                /// </summary>
                public static object Literal(string script) => new JRaw(script);
            }
        }
    }

    public static partial class SlimActivator
    {
        public static object CreateInstance(Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            return Activator.CreateInstance(type, true);
        }
        public static T CreateInstance<T>() => (T)CreateInstance(typeof(T));
    }
}

// Stand-in for the outside SDK's library class (spelled PrivobexLib and InedoLib in the
// files; one class serves both): the members that the agents, Otter and the web framework call.
// It is built into Privobex.Agents.dll, which every other part references.
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Privobex
{
    public static partial class PrivobexLib
    {
        public static UTF8Encoding UTF8Encoding { get; } = new UTF8Encoding(false);
        public static bool IsLinux => Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX || Path.DirectorySeparatorChar == '/';
        public static string ApplicationName => (Assembly.GetEntryAssembly() ?? typeof(PrivobexLib).Assembly).GetName().Name;
        public static Version ApplicationVersion => (Assembly.GetEntryAssembly() ?? typeof(PrivobexLib).Assembly).GetName().Version;
        public static T[] EmptyArray<T>() => Array.Empty<T>();
        public static Task NullTask => Task.FromResult<object>(null);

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
}

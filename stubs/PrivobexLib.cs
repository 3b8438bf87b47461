// Stand-in for the outside SDK's library class (spelled PrivobexLib and InedoLib in the
// files; one class serves both). Each part adds the members it calls in its own partial file.
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace Privobex
{
    public static partial class PrivobexLib
    {
        public static UTF8Encoding UTF8Encoding { get; } = new UTF8Encoding(false);
        public static bool IsLinux => Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX || Path.DirectorySeparatorChar == '/';
        public static string ApplicationName => (Assembly.GetEntryAssembly() ?? typeof(PrivobexLib).Assembly).GetName().Name;
        public static Version ApplicationVersion => (Assembly.GetEntryAssembly() ?? typeof(PrivobexLib).Assembly).GetName().Version;

        public static partial class Util
        {
        }
    }
}

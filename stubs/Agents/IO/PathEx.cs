// Stand-in for the outside SDK's Privobex.IO PathEx (path joining and splitting that takes the
// separator of the machine the path belongs to).
using System;
using System.IO;

namespace Privobex.IO
{
    public static partial class PathEx
    {
        public static string Combine(string path1, string path2) => Combine(Path.DirectorySeparatorChar, path1, path2);
        /// <summary>
        /// Joins two paths with exactly one <paramref name="separator"/> between them.
        /// </summary>
        public static string Combine(char separator, string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1))
                return path2 ?? string.Empty;
            if (string.IsNullOrEmpty(path2))
                return path1;

            var trim = separator == '/' ? new[] { '/' } : new[] { separator, '/' };
            return path1.TrimEnd(trim) + separator + path2.TrimStart(trim);
        }
        /// <summary>
        /// Returns the parent of a path written with either separator; a root ("/", "C:\") has none (null).
        /// </summary>
        public static string GetDirectoryName(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;

            var trimmed = path.TrimEnd('/', '\\');
            int index = trimmed.LastIndexOfAny(new[] { '/', '\\' });
            if (trimmed.Length == 0)
                return null;
            if (index < 0)
                return string.Empty;
            if (index == 0 || (index == 2 && trimmed[1] == ':'))
                return trimmed.Substring(0, index + 1);

            return trimmed.Substring(0, index);
        }
        public static bool IsPathRooted(string path) => !string.IsNullOrEmpty(path) && Path.IsPathRooted(path);
    }
}

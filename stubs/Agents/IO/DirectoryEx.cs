// Stand-in for the outside SDK's Privobex.IO DirectoryEx (directory operations the agent runs as
// method groups: the signatures are the ones the callers bind to).
using System;
using System.Collections.Generic;
using System.IO;

namespace Privobex.IO
{
    public static partial class DirectoryEx
    {
        public static bool Exists(string path) => Directory.Exists(path);
        public static void Create(string path) => Directory.CreateDirectory(path);
        public static void Move(string sourceDirName, string destDirName) => Directory.Move(sourceDirName, destDirName);
        /// <summary>
        /// Deletes an empty directory; a missing one is not an error.
        /// </summary>
        public static void Delete(string path)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, false);
        }
        /// <summary>
        /// Deletes every file and subdirectory below <paramref name="path"/>, read-only files included.
        /// </summary>
        public static void Clear(string path)
        {
            if (!Directory.Exists(path))
                return;

            foreach (var file in Directory.GetFiles(path))
                FileEx.Delete(file);

            foreach (var dir in Directory.GetDirectories(path))
            {
                Clear(dir);
                Directory.Delete(dir, false);
            }
        }
        public static SlimDirectoryInfo GetInfo(string path)
        {
            var info = new DirectoryInfo(path);
            if (!info.Exists)
                throw new DirectoryNotFoundException("Could not find directory " + path);

            return new SlimDirectoryInfo(info.FullName, info.LastWriteTimeUtc, info.Attributes);
        }
        /// <summary>
        /// Lists the entries below <paramref name="path"/> that the mask matches (by their path
        /// relative to it), descending only when the mask recurses.
        /// </summary>
        public static IList<SlimFileSystemInfo> GetFileSystemInfos(string path, MaskingContext mask)
        {
            if (mask == null)
                throw new ArgumentNullException(nameof(mask));

            var root = new DirectoryInfo(path);
            if (!root.Exists)
                throw new DirectoryNotFoundException("Could not find directory " + path);

            var results = new List<SlimFileSystemInfo>();
            var rootPath = root.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (var entry in root.EnumerateFileSystemInfos("*", mask.Recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
            {
                if (!mask.MatchAll && !mask.IsMatch(entry.FullName.Substring(rootPath.Length)))
                    continue;

                if (entry is FileInfo file)
                    results.Add(new SlimFileInfo(file.FullName, file.LastWriteTimeUtc, file.Length, file.Attributes));
                else
                    results.Add(new SlimDirectoryInfo(entry.FullName, entry.LastWriteTimeUtc, entry.Attributes));
            }

            return results;
        }
    }
}

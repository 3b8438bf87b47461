// Stand-in for the outside SDK's Privobex.IO FileEx (file operations the agent runs as method
// groups: the signatures are the ones the callers bind to).
using System;
using System.IO;

namespace Privobex.IO
{
    public static partial class FileEx
    {
        public static bool Exists(string path) => File.Exists(path);
        public static void Copy(string sourceFileName, string destFileName, bool overwrite) => File.Copy(sourceFileName, destFileName, overwrite);
        public static void Move(string sourceFileName, string destFileName, bool overwrite)
        {
            if (overwrite)
                Delete(destFileName);

            File.Move(sourceFileName, destFileName);
        }
        /// <summary>
        /// Deletes a file, read-only or not; a missing file is not an error.
        /// </summary>
        public static void Delete(string path)
        {
            if (!File.Exists(path))
                return;

            var attributes = File.GetAttributes(path);
            if ((attributes & FileAttributes.ReadOnly) != 0)
                File.SetAttributes(path, attributes & ~FileAttributes.ReadOnly);

            File.Delete(path);
        }
        public static SlimFileInfo GetInfo(string path)
        {
            var info = new FileInfo(path);
            if (!info.Exists)
                throw new FileNotFoundException("Could not find file " + path, path);

            return new SlimFileInfo(info.FullName, info.LastWriteTimeUtc, info.Length, info.Attributes);
        }
        public static FileAttributes GetAttributes(string path) => File.GetAttributes(path);
        public static void SetAttributes(string path, FileAttributes attributes) => File.SetAttributes(path, attributes);
        public static void SetLastWriteTime(string path, DateTime lastWriteTime)
        {
            if (lastWriteTime.Kind == DateTimeKind.Local)
                File.SetLastWriteTime(path, lastWriteTime);
            else
                File.SetLastWriteTimeUtc(path, lastWriteTime);
        }
        public static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share) => new FileStream(path, mode, access, share);
    }
}

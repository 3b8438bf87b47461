/*
 * Keeps open files in a process-wide table keyed by random Guids. OpenFile returns the handle and
 * the current length, the other calls act on the file under that handle, and CloseFile disposes it
 * and forgets it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Inedo.Serialization;

namespace Privobex.Agents
{
    internal static class RemoteFileHost
    {
        private static ConcurrentDictionary<Guid, OpenHostedFile> openFiles = new ConcurrentDictionary<Guid, OpenHostedFile>();

        public static Tuple<Guid, long> OpenFile(
            string fileName,
            FileMode fileMode,
            FileAccess fileAccess,
            FileShare fileShare)
        {
            var file = OpenHostedFile.Open(fileName, fileMode, fileAccess, fileShare);
            var id = Guid.NewGuid();
            openFiles.TryAdd(id, file);
            return Tuple.Create(id, file.Length);
        }
        public static void CloseFile(Guid id)
        {
            OpenHostedFile file;
            // Closing an unknown or already closed id does nothing.
            if (openFiles.TryRemove(id, out file))
            {
                file.Dispose();
            }
        }
        public static byte[] ReadFile(Guid id, long offset, int length)
        {
            // The indexer throws KeyNotFoundException for an id that is unknown or already closed,
            // here and in the two methods below.
            return openFiles[id].Read(offset, length);
        }
        public static void WriteFile(Guid id, long offset, byte[] data)
        {
            openFiles[id].Write(offset, data);
        }
        public static void SetFileLength(Guid id, long length)
        {
            openFiles[id].SetLength(length);
        }
    }
}

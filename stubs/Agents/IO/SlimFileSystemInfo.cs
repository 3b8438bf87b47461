// Stand-in for the outside SDK's Privobex.IO SlimFileSystemInfo, SlimFileInfo and SlimDirectoryInfo
// (plain, serializable descriptions of a file or directory that travel from the agent).
using System;
using System.IO;

namespace Privobex.IO
{
    [Serializable]
    public abstract class SlimFileSystemInfo
    {
        protected SlimFileSystemInfo(string fullName, DateTime lastWriteTimeUtc, FileAttributes attributes)
        {
            this.FullName = fullName ?? throw new ArgumentNullException(nameof(fullName));
            this.LastWriteTimeUtc = lastWriteTimeUtc;
            this.Attributes = attributes;
        }

        public string FullName { get; }
        public string Name
        {
            get
            {
                var trimmed = this.FullName.TrimEnd('/', '\\');
                int index = trimmed.LastIndexOfAny(new[] { '/', '\\' });
                return index >= 0 ? trimmed.Substring(index + 1) : trimmed;
            }
        }
        public DateTime LastWriteTimeUtc { get; }
        public FileAttributes Attributes { get; }

        public override string ToString() => this.FullName;
    }

    [Serializable]
    public sealed class SlimFileInfo : SlimFileSystemInfo
    {
        public SlimFileInfo(string fullName, DateTime lastWriteTimeUtc, long size, FileAttributes attributes)
            : base(fullName, lastWriteTimeUtc, attributes)
        {
            this.Size = size;
        }

        public long Size { get; }
    }

    [Serializable]
    public sealed class SlimDirectoryInfo : SlimFileSystemInfo
    {
        public SlimDirectoryInfo(string fullName, DateTime lastWriteTimeUtc, FileAttributes attributes)
            : base(fullName, lastWriteTimeUtc, attributes)
        {
        }
    }
}

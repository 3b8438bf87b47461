// Replaces the SDK's file resource base (Privobex.Extensibility.FileResource): a file that an
// extension serves, with its content type, size, modified time and contents.
using System;
using System.IO;

namespace Privobex.Extensibility
{
    public abstract class FileResource
    {
        public abstract string ContentType { get; }
        public abstract long Size { get; }
        public abstract DateTimeOffset? Modified { get; }
        public abstract Stream OpenRead();
    }
}

/*
 * Holds a string as a pinned, NUL-terminated UTF-8 byte array so native calls can read it through
 * Pointer and Length until Dispose or the finalizer unpins it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Privobex.Agents.Ssh.Libssh2
{
    internal sealed class MarshaledString : IDisposable
    {
        GCHandle handle;
        bool disposed;

        public MarshaledString(string s)
        {
            this.Value = s;
            // The extra byte stays zero and ends the string; for "héllo" the array is 7 bytes and
            // Length is 6.
            var bytes = new byte[new UTF8Encoding(false).GetByteCount(s) + 1];
            new UTF8Encoding(false).GetBytes(s, 0, s.Length, bytes, 0);
            this.handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            this.Length = (uint)(bytes.Length - 1);
        }

        ~MarshaledString()
        {
            this.Dispose(false);
        }

        public string Value { get; }
        public uint Length { get; }
        public IntPtr Pointer => this.handle.AddrOfPinnedObject();

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (this.disposed)
                return;

            this.handle.Free();
            this.disposed = true;
        }
    }
}

/*
 * P/Invoke bindings for the native libssh2 library: session setup and teardown, host key hashing,
 * password and in-memory public key authentication, SFTP file and directory operations, exec-style
 * channels, and session error lookup, plus the flag constants and attribute structs those calls
 * read and write. The static constructor runs before the first use of any member. On Windows it
 * loads the native DLL from the runtimes folder that matches the process bitness, and it calls
 * libssh2_init once. Callers pass pointers to either SFTP_ATTRIBUTES_LINUX or SFTP_ATTRIBUTES into
 * the stat, fstat and readdir calls, choosing by platform, because the native struct layout
 * differs.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;

namespace Privobex.Agents.Ssh.Libssh2
{
    /// <summary>
    /// SuppressUnmanagedCodeSecurity skips the runtime's per-call security stack walk on every
    /// import below; this matters because the stream code makes many small native calls.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static class NativeMethods
    {
        /// <summary>
        /// File-type bits of an SFTP permissions value: mask with S_IFMT, then compare to one of
        /// the types, e.g. 0x41ED &amp; 0xF000 = 0x4000, a directory.
        /// </summary>
        public const int LIBSSH2_SFTP_S_IFMT = 0xF000;
        public const int LIBSSH2_SFTP_S_IFIFO = 0x1000;
        public const int LIBSSH2_SFTP_S_IFCHR = 0x2000;
        public const int LIBSSH2_SFTP_S_IFDIR = 0x4000;
        public const int LIBSSH2_SFTP_S_IFBLK = 0x6000;
        public const int LIBSSH2_SFTP_S_IFREG = 0x8000;
        public const int LIBSSH2_SFTP_S_IFLNK = 0xA000;
        public const int LIBSSH2_SFTP_S_IFSOCK = 0xC000;

        /// <summary>
        /// stat_type values for libssh2_sftp_stat_ex: STAT follows symbolic links, LSTAT reports on
        /// the link itself, SETSTAT writes the attributes passed in.
        /// </summary>
        public const int LIBSSH2_SFTP_STAT = 0;
        public const int LIBSSH2_SFTP_LSTAT = 1;
        public const int LIBSSH2_SFTP_SETSTAT = 2;

        /// <summary>
        /// Bits for the attributes flags field, marking which members are valid when reading and
        /// which members to apply when setting; SftpStream.SetLength sends only ATTR_SIZE so that
        /// only the size changes.
        /// </summary>
        public const uint LIBSSH2_SFTP_ATTR_SIZE = 0x00000001;
        public const uint LIBSSH2_SFTP_ATTR_UIDGID = 0x00000002;
        public const uint LIBSSH2_SFTP_ATTR_PERMISSIONS = 0x00000004;
        public const uint LIBSSH2_SFTP_ATTR_ACMODTIME = 0x00000008;
        public const uint LIBSSH2_SFTP_ATTR_EXTENDED = 0x80000000;

        /// <summary>
        /// A 2 MiB (2,097,152 byte) window and a 32 KiB packet size, in the form
        /// libssh2_channel_open_ex takes as window_size and packet_size.
        /// </summary>
        public const uint CHANNEL_WINDOW_DEFAULT = 2 * 1024 * 1024;
        public const uint CHANNEL_PACKET_DEFAULT = 32768;

        /// <summary>
        /// Bits in the libssh2_session_block_directions result; test them with &amp;, since both
        /// can be set at once (value 3).
        /// </summary>
        public const int SESSION_BLOCK_INBOUND = 1;
        public const int SESSION_BLOCK_OUTBOUND = 2;

        /// <summary>
        /// Builds a path such as &lt;base&gt;\runtimes\win-x64\native\libssh2.dll, using the
        /// AppDomain's private probing path when it has one and the assembly's folder otherwise.
        /// Once the DLL is loaded by full path, the DllImports below bind to that module by name
        /// instead of searching the default DLL paths.
        /// </summary>
        static NativeMethods()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.RelativeSearchPath ?? Path.GetDirectoryName(typeof(NativeMethods).Assembly.Location), "runtimes", Environment.Is64BitProcess ? "win-x64" : "win-x86", "native", NativeLibraryName);
            // Throwing here fails the type initializer, so every later use of NativeMethods raises
            // TypeInitializationException. Off Windows there is no kernel32: the imports resolve
            // through the dllmap in Privobex.dll.config (libssh2.dll -> libssh2.so.1).
            if (!Config.IsLinux && LoadLibrary(path) == IntPtr.Zero)
                throw new InvalidOperationException("Could not load " + path + ".");

            // Flags 0 also initialises libssh2's crypto backend. The return code is ignored, and
            // this runs only once per AppDomain because it sits in the type initializer.
            NativeMethods.libssh2_init(0);
        }

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_init(int flags);

        /// <summary>
        /// Null allocator pointers make libssh2 use its default malloc/free/realloc; the result is
        /// IntPtr.Zero if the session could not be created.
        /// </summary>
        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libssh2_session_init_ex(IntPtr myalloc, IntPtr myfree, IntPtr myrealloc, IntPtr context);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libssh2_session_set_blocking(IntPtr session, int blocking);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_session_handshake(IntPtr session, IntPtr socket);

        /// <summary>
        /// Values match libssh2's hash type codes; libssh2_hostkey_hash returns a pointer to 16 raw
        /// bytes for MD5 or 20 for SHA1, or null before the handshake.
        /// </summary>
        public enum HostKeyHash
        {
            MD5 = 1,
            SHA1 = 2,
        }

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libssh2_hostkey_hash(IntPtr session, HostKeyHash hash_type);

        /// <summary>
        /// Returns a comma-separated, NUL-terminated list of the auth methods the server accepts,
        /// or null.
        /// </summary>
        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libssh2_userauth_list(IntPtr session, IntPtr user_name, uint username_len);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_userauth_password_ex(IntPtr session, IntPtr username, uint username_len, IntPtr password, uint password_len, IntPtr passwd_change_cb);

        /// <summary>
        /// Length parameters are IntPtr because the native parameters are size_t, whose size
        /// follows the process bitness (4 bytes on x86, 8 on x64).
        /// </summary>
        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_userauth_publickey_frommemory(IntPtr session, IntPtr username, IntPtr username_len, IntPtr publickeydata, IntPtr publickeydata_len, IntPtr privatekeydata, IntPtr privatekeydata_len, IntPtr passphrase);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libssh2_sftp_init(IntPtr session);

        /// <summary>
        /// Open flags passed to libssh2_sftp_open_ex; combine them with |. SftpStream reads Read
        /// and Write back from them to answer CanRead and CanWrite.
        /// </summary>
        [Flags]
        public enum SftpFxf
        {
            Clear = 0,
            Read = 0x00000001,
            Write = 0x00000002,
            Append = 0x00000004,
            Create = 0x00000008,
            Truncate = 0x00000010,
            Exists = 0x00000020
        }

        /// <summary>
        /// open_type 0 opens a file and 1 opens a directory for readdir. A null result means
        /// failure, and libssh2_sftp_last_error then gives the SFTP status code.
        /// </summary>
        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libssh2_sftp_open_ex(IntPtr sftp, IntPtr filename, uint filename_len, SftpFxf flags, int mode, int open_type);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint libssh2_sftp_last_error(IntPtr sftp);

        /// <summary>
        /// The return is a native ssize_t carried as IntPtr: a positive value is the byte count, 0
        /// means end of file, and a negative value is a libssh2 error code.
        /// </summary>
        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libssh2_sftp_read(IntPtr handle, IntPtr buffer, IntPtr buffer_maxlen);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libssh2_sftp_write(IntPtr handle, IntPtr buffer, IntPtr count);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_sftp_close_handle(IntPtr handle);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_sftp_unlink_ex(IntPtr sftp, IntPtr filename, uint filename_len);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_sftp_close(IntPtr handle);

        /// <summary>
        /// Reason codes sent in the SSH disconnect message; the numbers follow the SSH transport
        /// protocol's disconnect codes.
        /// </summary>
        public enum DisconnectReason
        {
            HostNotAllowedToConnect = 1,
            ProtocolError = 2,
            KeyExchangeFailed = 3,
            Reserved = 4,
            MacError = 5,
            CompressionError = 6,
            ServiceNotAvailable = 7,
            ProtocolVersionNotSupported = 8,
            HostKeyNotVerifiable = 9,
            ConnectionLost = 10,
            ByApplication = 11,
            TooManyConnections = 12,
            AuthCancelledByUser = 13,
            NoMoreAuthMethodsAvailable = 14,
            IllegalUserName = 15,
        }

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_session_disconnect_ex(IntPtr session, DisconnectReason reason, IntPtr description, IntPtr lang);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_session_free(IntPtr session);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libssh2_exit();

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_sftp_shutdown(IntPtr sftp);

        /// <summary>
        /// setstat 0 fills attrs from the open handle; setstat 1 sends attrs to the server. attrs
        /// must point to the platform-matching attribute struct.
        /// </summary>
        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_sftp_fstat_ex(IntPtr handle, IntPtr attrs, int setstat);

        /// <summary>
        /// tell64 and seek64 only read or set the offset that libssh2 keeps on the handle, so they
        /// do not exchange packets with the server.
        /// </summary>
        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern long libssh2_sftp_tell64(IntPtr handle);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libssh2_sftp_seek64(IntPtr handle, long offset);

        /// <summary>
        /// Returns the length of the entry name written to buffer, 0 when the directory has no more
        /// entries, or a negative error code.
        /// </summary>
        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_sftp_readdir_ex(IntPtr handle, IntPtr buffer, IntPtr buffer_maxlen, IntPtr longentry, IntPtr longentry_maxlen, IntPtr attrs);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_sftp_rename_ex(IntPtr sftp, IntPtr source_filename, uint source_filename_len, IntPtr dest_filename, uint dest_filename_len, int flags);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_sftp_rmdir_ex(IntPtr sftp, IntPtr path, uint path_len);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_sftp_mkdir_ex(IntPtr sftp, IntPtr path, uint path_len, int mode);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_sftp_stat_ex(IntPtr sftp, IntPtr path, uint path_len, int stat_type, IntPtr attrs);

        /// <summary>
        /// The string is marshalled as ANSI; channel_type_len must equal its byte length, e.g. 7
        /// for "session".
        /// </summary>
        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libssh2_channel_open_ex(IntPtr session, [MarshalAs(UnmanagedType.LPStr)] string channel_type, uint channel_type_len, uint window_size, uint packet_size, IntPtr message, uint message_len);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_channel_process_startup(IntPtr channel, [MarshalAs(UnmanagedType.LPStr)] string request, uint request_len, IntPtr message, uint message_len);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_channel_setenv_ex(IntPtr channel, IntPtr varname, uint varname_len, IntPtr value, uint value_len);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_channel_free(IntPtr channel);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_session_block_directions(IntPtr session);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_session_last_errno(IntPtr session);

        /// <summary>
        /// With want_buf 0, errmsg points into libssh2's own buffer and must not be freed; it stays
        /// valid only until the next error on the session.
        /// </summary>
        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_session_last_error(IntPtr session, out IntPtr errmsg, out int errmsg_len, int want_buf);

        /// <summary>
        /// stream_id 0 is the channel's main data stream and 1 is extended data (stderr).
        /// </summary>
        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_channel_read_ex(IntPtr channel, int stream_id, IntPtr buf, IntPtr buflen);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_channel_write_ex(IntPtr channel, int stream_id, IntPtr buf, IntPtr buflen);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_channel_eof(IntPtr channel);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_channel_get_exit_status(IntPtr channel);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_channel_send_eof(IntPtr channel);

        [DllImport(NativeLibraryName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libssh2_channel_wait_closed(IntPtr channel);

        /// <summary>
        /// LoadLibraryW exists only on Windows, which is why the static constructor calls it only
        /// when Config.IsLinux is false.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "LoadLibraryW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPWStr)] string lpLibFileName);

        /// <summary>
        /// libssh2's attribute struct uses C unsigned long fields, which take 8 bytes on 64-bit
        /// Linux. Each uint therefore sits at the start of its own 8-byte slot, and the struct is
        /// 56 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct SFTP_ATTRIBUTES_LINUX
        {
            [FieldOffset(0)]
            public uint flags;
            
            [FieldOffset(8)]
            public long filesize;

            [FieldOffset(16)]
            public uint uid;
            
            [FieldOffset(24)]
            public uint gid;

            [FieldOffset(32)]
            public uint permissions;
           
            [FieldOffset(40)]
            public uint atime;

            [FieldOffset(48)]
            public uint mtime;

            /// <summary>
            /// Copies the fields one by one so that code working on Linux results can then use the
            /// same struct as on Windows.
            /// </summary>
            public static implicit operator SFTP_ATTRIBUTES(SFTP_ATTRIBUTES_LINUX a) =>
                new SFTP_ATTRIBUTES { flags = a.flags, filesize = a.filesize, uid = a.uid, gid = a.gid, permissions = a.permissions, atime = a.atime, mtime = a.mtime };
        }

        /// <summary>
        /// Default sequential layout, used when unsigned long is 4 bytes: flags at 0, filesize
        /// padded to 8, uid 16, gid 20, permissions 24, atime 28, mtime 32, 40 bytes in all.
        /// </summary>
        public struct SFTP_ATTRIBUTES
        {
            public uint flags;

            public long filesize;

            public uint uid;

            public uint gid;

            public uint permissions;
           
            public uint atime;

            public uint mtime;
        }

        /// <summary>
        /// One name serves both the DllImport attributes and the Windows load path.
        /// </summary>
        private const string NativeLibraryName = "libssh2.dll";
    }
}

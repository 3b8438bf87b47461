using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Privobex.Agents
{
    /// <summary>
    /// The frame both ends of an agent connection read and write:
    /// [agent type: 1 byte][message type code: int32][body length: int32][body].
    /// With an AES key the body is [IV: 16 bytes][AES-CBC ciphertext]. The handshake is a frame
    /// from the client with the body [magic: int32][offered session id: int32], answered by an
    /// unencrypted frame [accepted: 1 byte][session id: int32][agent version: string].
    /// </summary>
    internal static class AgentFrame
    {
        public const byte HandshakeAccepted = 1;
        private const int HandshakeMagic = 0x58425650; // "PVBX"

        public static MemoryStream CreateHandshake(int sessionId)
        {
            var body = new MemoryStream(8);
            var writer = new BinaryWriter(body);
            writer.Write(HandshakeMagic);
            writer.Write(sessionId);
            body.Position = 0;
            return body;
        }
        /// <summary>
        /// Reads the session id offered by a handshake body; null if it is not one (another key).
        /// </summary>
        public static int? ReadHandshake(Stream body)
        {
            if (body.Length != 8)
                return null;

            var reader = new BinaryReader(body);
            return reader.ReadInt32() == HandshakeMagic ? reader.ReadInt32() : (int?)null;
        }
        public static MemoryStream CreateHandshakeResponse(bool accepted, int sessionId, Version version)
        {
            var body = new MemoryStream();
            var writer = new BinaryWriter(body, Encoding.UTF8);
            writer.Write(accepted ? HandshakeAccepted : (byte)0);
            writer.Write(sessionId);
            writer.Write(version.ToString());
            body.Position = 0;
            return body;
        }

        public static async Task WriteAsync(Stream stream, byte[] aesKey, byte agentType, int messageTypeCode, Stream body)
        {
            var data = new MemoryStream();
            if (body != null)
                body.CopyTo(data);

            var bytes = data.ToArray();
            if (aesKey != null)
                bytes = Encrypt(aesKey, bytes);

            var frame = new byte[9 + bytes.Length];
            frame[0] = agentType;
            Buffer.BlockCopy(BitConverter.GetBytes(messageTypeCode), 0, frame, 1, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(bytes.Length), 0, frame, 5, 4);
            Buffer.BlockCopy(bytes, 0, frame, 9, bytes.Length);

            await stream.WriteAsync(frame, 0, frame.Length).ConfigureAwait(false);
            await stream.FlushAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Reads one frame; null if the stream ends before it starts.
        /// </summary>
        public static async Task<AgentMessage> ReadAsync(Stream stream, byte[] aesKey)
        {
            var header = new byte[9];
            if (!await ReadExactlyAsync(stream, header, true).ConfigureAwait(false))
                return null;

            int length = BitConverter.ToInt32(header, 5);
            if (length < 0)
                throw new InvalidDataException("Invalid frame length.");

            var bytes = new byte[length];
            await ReadExactlyAsync(stream, bytes, false).ConfigureAwait(false);

            if (aesKey != null)
                bytes = Decrypt(aesKey, bytes);

            return new AgentMessage((AgentType)header[0], BitConverter.ToInt32(header, 1), new MemoryStream(bytes, false));
        }

        private static async Task<bool> ReadExactlyAsync(Stream stream, byte[] buffer, bool endAllowed)
        {
            int total = 0;
            while (total < buffer.Length)
            {
                int read = await stream.ReadAsync(buffer, total, buffer.Length - total).ConfigureAwait(false);
                if (read == 0)
                {
                    if (endAllowed && total == 0)
                        return false;

                    throw new EndOfStreamException("The connection closed in the middle of a frame.");
                }

                total += read;
            }

            return true;
        }

        internal static byte[] Encrypt(byte[] key, byte[] data)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    var cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                    var result = new byte[16 + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, result, 0, 16);
                    Buffer.BlockCopy(cipher, 0, result, 16, cipher.Length);
                    return result;
                }
            }
        }
        internal static byte[] Decrypt(byte[] key, byte[] data)
        {
            if (data.Length < 16)
                throw new CryptographicException("The frame is too short to be encrypted.");

            using (var aes = Aes.Create())
            {
                aes.Key = key;
                var iv = new byte[16];
                Buffer.BlockCopy(data, 0, iv, 0, 16);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, 16, data.Length - 16);
                }
            }
        }
    }
}

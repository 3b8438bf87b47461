// Stand-in for the outside SDK's Inedo.Serialization SlimBinaryFormatter (the files also spell
// the namespace Privobex.Serialization): the variable-length integer the agent protocol uses.
using System;
using System.IO;

namespace Inedo.Serialization
{
    public static partial class SlimBinaryFormatter
    {
        /// <summary>
        /// Writes a non-negative length as 7-bit groups, low group first; the high bit marks that
        /// another byte follows (0 → 00, 300 → AC 02).
        /// </summary>
        public static void WriteLength(Stream stream, int length)
        {
            if (length < 0)
                throw new ArgumentOutOfRangeException(nameof(length));

            uint value = (uint)length;
            while (value >= 0x80)
            {
                stream.WriteByte((byte)(value | 0x80));
                value >>= 7;
            }
            stream.WriteByte((byte)value);
        }
        public static int ReadLength(Stream stream)
        {
            int result = 0;
            for (int shift = 0; shift < 35; shift += 7)
            {
                int b = stream.ReadByte();
                if (b < 0)
                    throw new EndOfStreamException();

                result |= (b & 0x7F) << shift;
                if ((b & 0x80) == 0)
                    return result;
            }

            throw new InvalidDataException("Invalid length.");
        }
    }
}

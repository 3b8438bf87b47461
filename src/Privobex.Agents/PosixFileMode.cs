using System;

namespace Privobex.Agents
{
    /// <summary>
    /// The nine POSIX permission bits (rwx for user, group, other) of a file or directory.
    /// </summary>
    [Serializable]
    public struct PosixFileMode : IEquatable<PosixFileMode>
    {
        public PosixFileMode(int octalValue)
        {
            this.OctalValue = octalValue;
        }

        /// <summary>
        /// The mode bits themselves, as the system calls take them (0755 = 493).
        /// </summary>
        public int OctalValue { get; }
        /// <summary>
        /// The mode written the way people write it (0755 → 755).
        /// </summary>
        public int DecimalValue => int.Parse(Convert.ToString(this.OctalValue, 8));

        /// <summary>
        /// Reads the digits of <paramref name="decimalValue"/> as octal digits: 755 → rwxr-xr-x.
        /// </summary>
        public static PosixFileMode FromDecimal(int decimalValue) => new PosixFileMode(Convert.ToInt32(decimalValue.ToString(), 8));

        public bool Equals(PosixFileMode other) => this.OctalValue == other.OctalValue;
        public override bool Equals(object obj) => obj is PosixFileMode other && this.Equals(other);
        public override int GetHashCode() => this.OctalValue;
        public override string ToString() => Convert.ToString(this.OctalValue, 8).PadLeft(3, '0');
    }
}

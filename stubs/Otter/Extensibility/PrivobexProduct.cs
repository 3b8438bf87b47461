// Stand-in for the SDK's product identity (PrivobexProduct, ExtensionVersion) used to match
// extension packages to the product they run in.
using System;
using System.Text.RegularExpressions;

namespace Privobex.Extensibility
{
    public enum PrivobexProduct
    {
        None,
        BuildMaster,
        Otter,
        ProGet
    }

    /// <summary>A package version: major.minor.patch with an optional -prerelease label.</summary>
    public sealed class ExtensionVersion : IComparable<ExtensionVersion>, IEquatable<ExtensionVersion>
    {
        private static readonly Regex Format = new Regex(@"^(\d+)\.(\d+)(?:\.(\d+))?(?:-([0-9A-Za-z.\-]+))?$");

        public ExtensionVersion(int major, int minor, int patch, string prerelease = null)
        {
            this.Major = major;
            this.Minor = minor;
            this.Patch = patch;
            this.Prerelease = string.IsNullOrEmpty(prerelease) ? null : prerelease;
        }

        public int Major { get; }
        public int Minor { get; }
        public int Patch { get; }
        public string Prerelease { get; }

        public static ExtensionVersion Parse(string s)
        {
            var m = Format.Match(s?.Trim() ?? string.Empty);
            if (!m.Success)
                throw new FormatException($"\"{s}\" is not a valid extension version.");

            return new ExtensionVersion(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0, m.Groups[4].Value);
        }

        /// <summary>A release sorts after its prereleases; prerelease labels compare ordinally.</summary>
        public int CompareTo(ExtensionVersion other)
        {
            if (other is null)
                return 1;
            int c = this.Major.CompareTo(other.Major);
            if (c == 0) c = this.Minor.CompareTo(other.Minor);
            if (c == 0) c = this.Patch.CompareTo(other.Patch);
            if (c != 0)
                return c;
            if (this.Prerelease == null || other.Prerelease == null)
                return (this.Prerelease == null ? 1 : 0) - (other.Prerelease == null ? 1 : 0);
            return string.CompareOrdinal(this.Prerelease, other.Prerelease);
        }
        public bool Equals(ExtensionVersion other) => this.CompareTo(other) == 0;
        public override bool Equals(object obj) => this.Equals(obj as ExtensionVersion);
        public override int GetHashCode() => (this.Major << 20) ^ (this.Minor << 10) ^ this.Patch;
        public override string ToString() => $"{this.Major}.{this.Minor}.{this.Patch}" + (this.Prerelease != null ? "-" + this.Prerelease : string.Empty);
    }
}

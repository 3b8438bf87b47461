// Stand-in for the outside SDK's Privobex.IO MaskingContext: include/exclude file masks where
// "*" and "?" stay within one path level and "**" spans levels.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Privobex.IO
{
    [Serializable]
    public sealed class MaskingContext
    {
        private static readonly string[] AllMask = new[] { "**" };

        public MaskingContext(IEnumerable<string> includes, IEnumerable<string> excludes)
        {
            this.Includes = (includes ?? AllMask).Where(m => !string.IsNullOrEmpty(m)).ToArray();
            if (this.Includes.Length == 0)
                this.Includes = AllMask;
            this.Excludes = (excludes ?? Enumerable.Empty<string>()).Where(m => !string.IsNullOrEmpty(m)).ToArray();
        }

        public static MaskingContext IncludeAll { get; } = new MaskingContext(null, null);

        public string[] Includes { get; }
        public string[] Excludes { get; }
        /// <summary>True when a mask reaches below the top level ("**" or a path separator).</summary>
        public bool Recurse => this.Includes.Any(m => m.Contains("**") || m.IndexOfAny(new[] { '/', '\\' }) >= 0);
        /// <summary>True when every entry at every level matches.</summary>
        public bool MatchAll => this.Excludes.Length == 0 && this.Includes.Any(m => m == "**");

        /// <summary>Tests a path relative to the masked root (either separator).</summary>
        public bool IsMatch(string relativePath)
        {
            if (relativePath == null)
                throw new ArgumentNullException(nameof(relativePath));

            return this.Includes.Any(m => Matches(m, relativePath)) && !this.Excludes.Any(m => Matches(m, relativePath));
        }

        private static bool Matches(string mask, string path)
        {
            var pattern = new StringBuilder("^");
            for (int i = 0; i < mask.Length; i++)
            {
                char c = mask[i];
                if (c == '*' && i + 1 < mask.Length && mask[i + 1] == '*')
                {
                    pattern.Append(".*");
                    i++;
                }
                else if (c == '*')
                    pattern.Append(@"[^/\\]*");
                else if (c == '?')
                    pattern.Append(@"[^/\\]");
                else if (c == '/' || c == '\\')
                    pattern.Append(@"[/\\]");
                else
                    pattern.Append(Regex.Escape(c.ToString()));
            }
            pattern.Append('$');

            var options = PrivobexLib.IsLinux ? RegexOptions.None : RegexOptions.IgnoreCase;
            return Regex.IsMatch(path, pattern.ToString(), options | RegexOptions.CultureInvariant);
        }
    }
}

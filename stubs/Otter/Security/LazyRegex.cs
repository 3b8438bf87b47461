// Replaces the outside SDK's LazyRegex (a Regex built on first use).
using System;
using System.Text.RegularExpressions;

namespace Privobex.Extensibility.UserDirectories
{
    /// <summary>
    /// Holds a pattern and builds its Regex the first time it is used.
    /// </summary>
    public sealed class LazyRegex
    {
        private readonly Lazy<Regex> regex;

        public LazyRegex(string pattern, RegexOptions options = RegexOptions.None)
        {
            this.regex = new Lazy<Regex>(() => new Regex(pattern, options));
        }

        public string Replace(string input, string replacement) => this.regex.Value.Replace(input, replacement);
        public string[] Split(string input) => this.regex.Value.Split(input);
    }
}

// Stand-in for the script engine's string processing: reads the text of a variable value into a
// literal, a list @(a, b) or a map %(k: v); a backtick escapes the next character.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Inedo.ExecutionEngine.Variables
{
    public abstract class TextValueFragment
    {
    }

    public sealed class LiteralTextValue : TextValueFragment
    {
        public LiteralTextValue(string text) => this.Text = text ?? string.Empty;
        public string Text { get; }
        public override string ToString() => Escape(this.Text);

        internal static string Escape(string text)
        {
            var sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                bool special = c == '`' || c == ',' || c == ')' || c == '(' || ((c == '@' || c == '%') && i == 0);
                if (special)
                    sb.Append('`');
                sb.Append(c);
            }
            return sb.ToString();
        }
    }

    public sealed class ArrayTextValue : TextValueFragment
    {
        public ArrayTextValue(IEnumerable<TextValueFragment> items) => this.Items = items.ToList().AsReadOnly();
        public IReadOnlyList<TextValueFragment> Items { get; }
        public override string ToString() => "@(" + string.Join(", ", this.Items) + ")";
    }

    public sealed class MapTextValue : TextValueFragment
    {
        public MapTextValue(IEnumerable<KeyValuePair<string, TextValueFragment>> map)
        {
            var d = new Dictionary<string, TextValueFragment>(StringComparer.OrdinalIgnoreCase);
            foreach (var p in map)
                d[p.Key] = p.Value;
            this.Map = d;
        }
        public IReadOnlyDictionary<string, TextValueFragment> Map { get; }
        public override string ToString() => "%(" + string.Join(", ", this.Map.Select(p => p.Key + ": " + p.Value)) + ")";
    }

    public sealed class ProcessedString
    {
        private ProcessedString(TextValueFragment value) => this.Value = value;

        public TextValueFragment Value { get; }

        /// <summary>
        /// A whole text that is one list or map becomes that value; any other text is a literal.
        /// An unclosed list or map, or text after one, throws FormatException.
        /// </summary>
        public static ProcessedString Parse(string text)
        {
            text ??= string.Empty;
            var trimmed = text.Trim();
            if (trimmed.StartsWith("@(") || trimmed.StartsWith("%("))
            {
                int i = 0;
                var value = ReadValue(trimmed, ref i, false);
                SkipSpace(trimmed, ref i);
                if (i != trimmed.Length)
                    throw new FormatException($"Unexpected text after position {i} in \"{text}\".");
                return new ProcessedString(value);
            }

            // Variable references such as $x stay part of the literal text in this stub. The
            // engine's own string processing reads them as separate variable fragments.
            return new ProcessedString(new LiteralTextValue(Unescape(text)));
        }

        public override string ToString() => this.Value.ToString();

        private static TextValueFragment ReadValue(string s, ref int i, bool nested)
        {
            SkipSpace(s, ref i);
            if (At(s, i, "@("))
            {
                i += 2;
                var items = new List<TextValueFragment>();
                while (!ReadEndOrComma(s, ref i, items.Count == 0))
                    items.Add(ReadValue(s, ref i, true));
                return new ArrayTextValue(items);
            }
            if (At(s, i, "%("))
            {
                i += 2;
                var map = new List<KeyValuePair<string, TextValueFragment>>();
                while (!ReadEndOrComma(s, ref i, map.Count == 0))
                {
                    SkipSpace(s, ref i);
                    int colon = s.IndexOf(':', i);
                    if (colon < 0)
                        throw new FormatException($"Expected \":\" after map key at position {i} in \"{s}\".");
                    var key = s.Substring(i, colon - i).Trim();
                    i = colon + 1;
                    map.Add(new KeyValuePair<string, TextValueFragment>(key, ReadValue(s, ref i, true)));
                }
                return new MapTextValue(map);
            }

            var sb = new StringBuilder();
            while (i < s.Length)
            {
                char c = s[i];
                if (c == '`' && i + 1 < s.Length)
                {
                    sb.Append(s[i + 1]);
                    i += 2;
                    continue;
                }
                if (nested && (c == ',' || c == ')'))
                    break;
                sb.Append(c);
                i++;
            }
            return new LiteralTextValue(nested ? sb.ToString().Trim() : sb.ToString());
        }

        /// <summary>Reads ")" (true) or a separating "," (false) before the next element.</summary>
        private static bool ReadEndOrComma(string s, ref int i, bool first)
        {
            SkipSpace(s, ref i);
            if (i >= s.Length)
                throw new FormatException($"Missing \")\" in \"{s}\".");
            if (s[i] == ')')
            {
                i++;
                return true;
            }
            if (!first)
            {
                if (s[i] != ',')
                    throw new FormatException($"Expected \",\" at position {i} in \"{s}\".");
                i++;
            }
            return false;
        }

        private static string Unescape(string s)
        {
            int i = 0;
            return ((LiteralTextValue)ReadValue(s, ref i, false)).Text;
        }
        private static bool At(string s, int i, string token) => string.CompareOrdinal(s, i, token, 0, token.Length) == 0;
        private static void SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i]))
                i++;
        }
    }
}

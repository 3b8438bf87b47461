/*
 * Computes a diff of two strings with the diff-match-patch library and exposes each run as an
 * immutable value tagged with a TextDifferenceType. Equality compares both type and text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Privobex.Otter.Comparison
{
    [Serializable]
    public sealed class TextDifference : IEquatable<TextDifference>
    {
        public static ReadOnlyCollection<TextDifference> FindDifferences(string text1, string text2)
        {
            if (text1 == null)
                throw new ArgumentNullException(nameof(text1));
            if (text2 == null)
                throw new ArgumentNullException(nameof(text2));

            var dm = new DiffMatchPatch.diff_match_patch();
            var diffs = dm.diff_main(text1, text2);
            // Semantic cleanup merges tiny coincidental matches into larger edits, so the runs
            // follow human-readable chunks.
            dm.diff_cleanupSemantic(diffs);

            var differences = new List<TextDifference>(diffs.Count);
            // The cast relies on TextDifferenceType having the same numeric values as the
            // library's operation codes.
            differences.AddRange(diffs.Select(d => new TextDifference((TextDifferenceType)d.operation, d.text)));

            return differences.AsReadOnly();
        }
        internal TextDifference(TextDifferenceType differenceType, string text)
        {
            this.DifferenceType = differenceType;
            // Null text becomes empty, so GetHashCode and ToString never see null.
            this.Text = text ?? string.Empty;
        }

        public TextDifferenceType DifferenceType { get; }
        public string Text { get; }

        public bool Equals(TextDifference other)
        {
            return InternalEquals(this, other);
        }
        public override bool Equals(object obj)
        {
            return this.Equals(obj as TextDifference);
        }
        public override int GetHashCode()
        {
            // Hashing only the text stays consistent with Equals, because equal values always
            // share their text.
            return this.Text.GetHashCode();
        }
        public override string ToString()
        {
            switch (this.DifferenceType)
            {
                case TextDifferenceType.Delete:
                    // For example, a Delete run with text "abc" prints "Deleted: abc", while a
                    // type other than Delete or Insert prints the text alone.
                    return "Deleted: " + this.Text;
                case TextDifferenceType.Insert:
                    return "Inserted: " + this.Text;
                default:
                    return this.Text;
            }
        }

        private static bool InternalEquals(TextDifference a, TextDifference b)
        {
            if (object.ReferenceEquals(a, b))
                return true;
            if (a == null || b == null)
                return false;

            return a.DifferenceType == b.DifferenceType && a.Text == b.Text;
        }
    }
}

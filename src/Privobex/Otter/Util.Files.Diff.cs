/*
 * Computes a character-level diff of two strings with the diff-match-patch library, applies
 * semantic cleanup to merge tiny fragments into readable chunks, and returns the segments in order
 * as read-only TextDifference items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Privobex.Otter.Comparison;
using DMP = Privobex.Otter.Comparison.DiffMatchPatch;

namespace Privobex.Otter
{
    public static class Util
    {
        [UndisclosedAttribute]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static class Files
        {
            public static class Diff
            {
                public static ReadOnlyCollection<TextDifference> FindDifferences(string text1, string text2)
                {
                    // Empty strings pass; only null is rejected.
                    if (text1 == null)
                        throw new ArgumentNullException("text1");
                    if (text2 == null)
                        throw new ArgumentNullException("text2");

                    var dmp = new DMP.diff_match_patch();

                    var diff = dmp.diff_main(text1, text2);
                    // Cleanup rewrites the diff list in place, so it must run before conversion.
                    dmp.diff_cleanupSemantic(diff);

                    var list = new List<TextDifference>(diff.Count);
                    // The cast relies on TextDifferenceType numbering matching the library's
                    // operation order.
                    list.AddRange(diff.Select(d => new TextDifference((TextDifferenceType)d.operation, d.text)));

                    return list.AsReadOnly();
                }
            }
        }
    }
}

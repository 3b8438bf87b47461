/*
 * List and string helpers that give JavaScript-style splice and Java-style begin/end substring
 * behaviour on .NET types.
 */
using System.Collections.Generic;

namespace DiffMatchPatchInternal
{
    internal static class CompatibilityExtensions
    {
        /// <summary>
        /// Returns the removed elements. GetRange throws if start or count fall outside the list,
        /// so nothing is changed in that case.
        /// </summary>
        public static List<T> Splice<T>(this List<T> input, int start, int count, params T[] objects)
        {
            var deletedElements = input.GetRange(start, count);
            input.RemoveRange(start, count);
            input.InsertRange(start, objects);
            return deletedElements;
        }

        public static string JavaSubstring(this string s, int begin, int end)
        {
            // The end index is exclusive, so "abcdef".JavaSubstring(2, 5) yields "cde".
            return s.Substring(begin, end - begin);
        }

    }
}

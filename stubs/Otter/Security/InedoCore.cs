// Replaces the outside SDK's Inedo.Core collection helpers that .NET Framework 4.8 lacks (ToHashSet).
using System;
using System.Collections.Generic;

namespace Inedo.Core
{
    public static partial class CoreEnumerableExtensions
    {
        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer) => new HashSet<T>(source, comparer);
    }
}

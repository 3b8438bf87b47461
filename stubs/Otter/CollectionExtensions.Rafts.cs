// Replaces the SDK's sequence helper ToSortedList (a SortedList keyed by a selector).
using System;
using System.Collections.Generic;

namespace Privobex
{
    public static partial class CollectionExtensions
    {
        public static SortedList<TKey, TValue> ToSortedList<TKey, TValue>(this IEnumerable<TValue> source, Func<TValue, TKey> keySelector)
        {
            var list = new SortedList<TKey, TValue>();
            foreach (var item in source)
                list.Add(keySelector(item), item);
            return list;
        }
    }
}

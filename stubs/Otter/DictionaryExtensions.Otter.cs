// Replaces the SDK's dictionary helper DictionaryExtensions.GetValueOrDefault (not in net48) for read-only dictionaries.
using System.Collections.Generic;

namespace Privobex
{
    public static partial class DictionaryExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key) => dictionary.TryGetValue(key, out var value) ? value : default;
    }
}

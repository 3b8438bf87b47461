// Replaces the SDK's dictionary helper GetValueOrDefault (not in net48) for mutable dictionaries; a
// Dictionary, being also read-only, takes its own overload.
using System.Collections.Generic;

namespace Privobex
{
    public static partial class DictionaryExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key) => dictionary.TryGetValue(key, out var value) ? value : default;
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) => dictionary.TryGetValue(key, out var value) ? value : default;
    }
}

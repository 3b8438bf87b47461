using System.Collections.Generic;

namespace Privobex
{
    public static partial class DictionaryExtensions
    {
        /// <summary>
        /// The value under <paramref name="key"/>, or the type's default when there is none.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key) => dictionary.TryGetValue(key, out var value) ? value : default;
    }
}

// Stand-in for the outside SDK's small extension helpers that net48 lacks, as 004/005 call them
// (Dictionary.GetValueOrDefault, NullIf, Type.GetCustomAttribute without System.Reflection).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Privobex.Web
{
    internal static partial class WebExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.TryGetValue(key, out var value) ? value : default;
        }
        public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.TryGetValue(key, out var value) ? value : default;
        }
        public static string NullIf(this string value, string compareTo) => value == compareTo ? null : value;
        public static int? NullIf(this int value, int compareTo) => value == compareTo ? (int?)null : value;
        public static T GetCustomAttribute<T>(this Type type) where T : Attribute => CustomAttributeExtensions.GetCustomAttribute<T>(type);
    }
}

// Stand-in for the outside SDK's small extension helpers that the web framework calls (NullIf on string and
// int, Type.GetCustomAttribute without System.Reflection); GetValueOrDefault is Privobex.Agents'
// Privobex.DictionaryExtensions.
using System;
using System.Reflection;

namespace Privobex.Web
{
    internal static partial class WebExtensions
    {
        public static string NullIf(this string value, string compareTo) => value == compareTo ? null : value;
        public static int? NullIf(this int value, int compareTo) => value == compareTo ? (int?)null : value;
        public static T GetCustomAttribute<T>(this Type type) where T : Attribute => CustomAttributeExtensions.GetCustomAttribute<T>(type);
    }
}

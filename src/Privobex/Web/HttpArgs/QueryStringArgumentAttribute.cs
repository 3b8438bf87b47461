/*
 * Reads and writes one handler argument as a query-string value. Decode and Encode both lowercase
 * the first letter of the argument name. An empty value counts as absent: it yields null or is
 * omitted when the argument is optional, and throws otherwise. Arrays are comma-joined, with
 * commas inside elements doubled, and split back on decode. Subclasses override only the
 * per-element string conversions.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;

namespace Privobex.Web.HttpArgs
{
    public class QueryStringArgumentAttribute : HttpArgumentAttribute
    {
        public QueryStringArgumentAttribute()
        {
        }

        protected virtual object ConvertFromString(Type targetType, string value)
        {
            // Nullable targets are unwrapped, so for int? the text "5" becomes 5. Enums go through
            // Enum.Parse, and everything else goes through Convert.ChangeType with the current
            // culture.
            return ChangeTypeOrParseEnum(value, Nullable.GetUnderlyingType(targetType) ?? targetType);
        }
        protected virtual string ConvertToString(object value)
        {
            return (value ?? "").ToString();
        }

        protected internal sealed override object Decode(string argumentName, Type targetType, HttpContext context)
        {
            // Only the first character changes, so "UserId" becomes "userId".
            if (char.IsUpper(argumentName, 0))
                argumentName = char.ToLowerInvariant(argumentName[0]) + argumentName.Substring(1);

            // A missing key and an empty value are treated alike.
            var value = context.Request.QueryString[argumentName];
            if (string.IsNullOrEmpty(value))
            {
                if (this.IsOptional)
                    return null;

                throw new HttpArgumentMissingException(argumentName);
            }

            return ConvertFromStringInternal(targetType, value);
        }
        protected internal sealed override void Encode(string argumentName, object value, PageFreeUrlBuilder targetUrl)
        {
            var valueStr = ConvertToStringInternal(value);
            if (string.IsNullOrEmpty(valueStr))
            {
                if (this.IsOptional)
                    return;

                throw new HttpArgumentMissingException(argumentName);
            }

            if (char.IsUpper(argumentName, 0))
                argumentName = char.ToLowerInvariant(argumentName[0]) + argumentName.Substring(1);

            // Encoding the same argument twice into one builder throws on the duplicate key.
            targetUrl.QueryArguments.Add(argumentName, valueStr);
        }
        /// <summary>
        /// Each element is converted recursively, then its commas are doubled; for example, ["a",
        /// "b,c"] becomes "a,b,,c".
        /// </summary>
        private string ConvertToStringInternal(object value)
        {
            var arr = value as Array;
            if (arr != null)
            {
                var values = new List<string>(arr.Length);
                foreach (var v in arr)
                    values.Add(ConvertToStringInternal(v).Replace(",", ",,"));

                return string.Join(",", values.ToArray());
            }
            else
            {
                return ConvertToString(value);
            }
        }
        private object ConvertFromStringInternal(Type targetType, string value)
        {
            // Only rank-1 arrays are accepted; each element is converted through the element type.
            if (targetType.IsArray)
            {
                if (targetType.GetArrayRank() != 1)
                    throw new ArgumentException("Only one-dimensional arrays are supported.");

                var values = Split(value);
                var elementType = targetType.GetElementType();
                var array = Array.CreateInstance(targetType.GetElementType(), values.Count);
                for (int i = 0; i < values.Count; i++)
                    array.SetValue(ConvertFromStringInternal(elementType, values[i]), i);

                return array;
            }
            else
            {
                return ConvertFromString(targetType, value);
            }
        }

        /// <summary>
        /// In each run of commas, an odd-length run ends with one separator, and pairs in the run
        /// unescape to literal commas. For example, "a,b,,c" gives "a" and "b,c", and "x,,,y" gives
        /// "x," and "y". A trailing comma adds no empty element.
        /// </summary>
        private static List<string> Split(string value)
        {
            var list = new List<string>();

            int startIndex = 0;
            foreach (Match sep in Regex.Matches(value, ",+"))
            {
                if (sep.Length % 2 != 0)
                {
                    list.Add(value.Substring(startIndex, (sep.Index + sep.Length - 1) - startIndex).Replace(",,", ","));
                    startIndex = sep.Index + sep.Length;
                }
            }
            if (startIndex < value.Length)
                list.Add(value.Substring(startIndex).Replace(",,", ","));

            return list;
        }

        private static object ChangeTypeOrParseEnum(object value, Type conversionType)
        {
            // A null input yields null.
            if (value == null)
                return null;

            if (conversionType.IsEnum)
                return Enum.Parse(conversionType, value.ToString());
            else
                return Convert.ChangeType(value, conversionType);
        }
    }
}

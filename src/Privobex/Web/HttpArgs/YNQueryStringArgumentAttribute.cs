/*
 * Boolean query-string argument written as "y" or "n".
 */
using System;

namespace Privobex.Web.HttpArgs
{
    public sealed class YNQueryStringArgumentAttribute : QueryStringArgumentAttribute
    {
        public YNQueryStringArgumentAttribute()
        {
        }

        protected override object ConvertFromString(Type targetType, string value)
        {
            if (targetType != typeof(bool) && targetType != typeof(bool?))
                throw new ArgumentException("Can only convert to System.Boolean.");

            // The comparison ignores case, so "Y" also gives true; any other text throws.
            if (string.Equals(value, "y", StringComparison.OrdinalIgnoreCase))
                return targetType == typeof(bool) ? (object)true : (bool?)true;
            else if (string.Equals(value, "n", StringComparison.OrdinalIgnoreCase))
                return targetType == typeof(bool) ? (object)false : (bool?)false;
            else
                throw new ArgumentException("Must be either y or n.");
        }
        protected override string ConvertToString(object value)
        {
            // A null result is treated by Encode as an absent value: the argument is omitted if
            // optional, and throws otherwise.
            if (value == null)
                return null;
            // false becomes "n" and true becomes "y".
            if (value is bool)
                return (bool)value == false ? "n" : "y";
            if (value is bool?)
                return ((bool?)value).Value == false ? "n" : "y";
            throw new ArgumentException("Can only convert from System.Boolean.");
        }
    }
}

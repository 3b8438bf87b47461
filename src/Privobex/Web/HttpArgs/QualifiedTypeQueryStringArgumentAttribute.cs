/*
 * Query-string argument that round-trips a System.Type as its full name plus its assembly's simple
 * name, for example "NS.T,Asm".
 */
using System;
using System.Web;

namespace Privobex.Web.HttpArgs
{
    public sealed class QualifiedTypeQueryStringArgumentAttribute : QueryStringArgumentAttribute
    {
        public QualifiedTypeQueryStringArgumentAttribute()
        {
        }

        protected override object ConvertFromString(Type targetType, string value)
        {
            if (targetType != typeof(Type))
                throw new InvalidOperationException("Can only convert to a System.Type.");

            if (string.IsNullOrEmpty(value))
                return null;

            // With throwOnError set, a name that cannot be resolved throws instead of returning
            // null.
            return Type.GetType(value, true);
        }
        protected override string ConvertToString(object value)
        {
            if (value == null)
                return null;

            var type = (Type)value;
            // No version or culture is included, so resolution relies on finding the assembly by
            // simple name alone.
            return type.FullName + "," + type.Assembly.GetName().Name;
        }
    }
}

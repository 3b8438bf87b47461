/*
 * Pairs a reflected property with its HttpArgumentAttribute; the name and type come straight from
 * the property, and ToString gives type then name, so an int property named PageIndex prints as
 * "Int32 PageIndex".
 */
using System;
using System.Reflection;

namespace Privobex.Web.HttpArgs
{
    public sealed class HttpArgumentInfo
    {
        internal HttpArgumentInfo(PropertyInfo property, HttpArgumentAttribute attribute)
        {
            this.Property = property;
            this.Attribute = attribute;
        }

        public string Name => this.Property.Name;
        public Type ArgumentType => this.Property.PropertyType;
        public PropertyInfo Property { get; }
        public HttpArgumentAttribute Attribute { get; }

        public override string ToString()
        {
            return this.ArgumentType.Name + " " + this.Name;
        }
    }
}

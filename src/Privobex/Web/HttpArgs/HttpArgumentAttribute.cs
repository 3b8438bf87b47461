/*
 * Base for property attributes that convert one named HTTP argument both ways: Decode reads it
 * from the request context into a target type, and Encode writes a value onto a URL builder.
 */
using System;
using System.Web;

namespace Privobex.Web.HttpArgs
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public abstract class HttpArgumentAttribute : Attribute
    {
        protected HttpArgumentAttribute()
        {
        }

        public bool IsOptional { get; set; }

        protected internal abstract object Decode(string argumentName, Type targetType, HttpContext context);
        protected internal abstract void Encode(string argumentName, object value, PageFreeUrlBuilder targetUrl);
    }
}

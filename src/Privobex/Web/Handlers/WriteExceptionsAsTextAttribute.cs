using System;

namespace Privobex.Web.Handlers
{
    /// <summary>
    /// Used on JSON handler methods to indicate the method relies on a special exception
    /// written to the output, instead of normal browser error handling
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited=false, AllowMultiple=false)]
    public sealed class WriteExceptionsAsTextAttribute : Attribute
    {
        /// <summary>
        /// Carries no data; only whether it is present on a method matters.
        /// </summary>
        public WriteExceptionsAsTextAttribute()
        {
        }
    }
}

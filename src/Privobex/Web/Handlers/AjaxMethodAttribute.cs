/*
 * Defines a marker attribute with no data, allowed once per method and not inherited.
 */
using System;

namespace Privobex.Web.Handlers
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited=false)]
    public sealed class AjaxMethodAttribute : Attribute
    {
        public AjaxMethodAttribute()
        {
        }
    }
}

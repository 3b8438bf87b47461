/*
 * Declares a parameterless marker attribute that carries no data, and marks itself with it.
 */
using System;

namespace Privobex
{
    /// <summary>
    /// Allowed on any target, at most once, and not inherited by derived members.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    [Undisclosed]
    public sealed class UndisclosedAttribute : Attribute
    {
        [Undisclosed]
        public UndisclosedAttribute()
        {
        }
    }
}

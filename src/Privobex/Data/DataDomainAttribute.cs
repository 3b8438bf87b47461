/*
 * Defines an empty marker attribute whose only information is its presence on a class.
 */
using System;

namespace Privobex.Data
{
    /// <summary>
    /// Inherited = false, so subclasses of a marked class do not count as marked.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    internal sealed class DataDomainAttribute : Attribute
    {
    }
}

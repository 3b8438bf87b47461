using System;

namespace Privobex.Consolation
{
    /// <summary>
    /// Marks a command parameter that takes its value from a bare argument, in order, instead of a named option.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
    public sealed class PositionalArgumentAttribute : Attribute
    {
    }
}

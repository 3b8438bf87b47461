using System;

namespace Privobex.Consolation
{
    /// <summary>
    /// Marks a command parameter that must be given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
    public sealed class RequiredValueAttribute : Attribute
    {
    }
}

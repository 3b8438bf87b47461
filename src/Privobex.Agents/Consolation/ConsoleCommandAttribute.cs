using System;

namespace Privobex.Consolation
{
    /// <summary>
    /// Marks a public static method as a command of a ConsoleApplication; the command name is the method name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ConsoleCommandAttribute : Attribute
    {
    }
}

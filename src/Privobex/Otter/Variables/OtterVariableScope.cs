using System;

namespace Privobex.Otter.Variables
{
    [Flags]
    public enum OtterVariableScope
    {
        /// <summary>
        /// Because Global is zero, it cannot be tested with HasFlag: every value contains it.
        /// </summary>
        Global = 0,
        Environment = 1,
        /// <summary>
        /// Specified to be role-specific
        /// </summary>
        ServerRole = 2,
        /// <summary>
        /// Specified to be server-specific
        /// </summary>
        Server = 8
    }
}

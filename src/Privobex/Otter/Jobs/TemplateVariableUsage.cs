/*
 * Combinable flags for template variable usage; Input | Arguments equals 5.
 */
using System;

namespace Privobex.Otter.Jobs
{
    [Flags]
    public enum TemplateVariableUsage
    {
        None = 0,
        Input = 1,
        Environment = 2,
        Arguments = 4
    }
}

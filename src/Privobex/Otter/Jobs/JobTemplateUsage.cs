/*
 * Bit flags for job template uses; values combine, e.g. ManualTrigger | ApiTrigger = 3.
 */
using System;

namespace Privobex.Otter.Jobs
{
    [Flags]
    public enum JobTemplateUsage
    {
        None = 0,
        ManualTrigger = 1,
        ApiTrigger = 2,
        OverrideVariables = 4,
        OverrideTargeting = 8,
        OverrideArguments = 0x10
    }
}

/*
 * Job kinds; RemediateDrift carries a display text through DescriptionAttribute.
 */
using System.ComponentModel;

namespace Privobex.Otter.Jobs
{
    public enum JobType
    {
        Orchestration,
        Configuration,
        [Description("Remediate Drift")]
        RemediateDrift = 2
    }
}

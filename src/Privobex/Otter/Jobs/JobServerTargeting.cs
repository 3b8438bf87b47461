/*
 * Modes for choosing which servers a job targets.
 */
using Privobex.Otter.Data;

namespace Privobex.Otter.Jobs
{
    public enum JobServerTargeting
    {
        None,
        Specific,
        AllInEnvironment,
        RolesAndEnvironment,
        RoleAsPool
    }
}

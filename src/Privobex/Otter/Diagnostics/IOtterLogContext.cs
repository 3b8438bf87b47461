/*
 * Read-only log context with a header-notification switch and optional server, role, environment
 * and job ids.
 */
using Inedo.Diagnostics;

namespace Privobex.Otter.Diagnostics
{
    public interface IOtterLogContext
    {   
        bool ShowHeaderNotification { get; }
        int? ServerId { get; }
        int? ServerRoleId { get; }
        int? EnvironmentId { get; }
        int? JobId { get; }
    }
}

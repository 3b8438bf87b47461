/*
 * Week days as bit flags; All (127) sets all seven bits, and Monday|Friday is 34.
 */
using System;

namespace Privobex.Otter.Schedules
{
    [Flags]
    public enum ScheduleDay
    {
        None = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64,
        All = 127
    }
}

/*
 * Display styles for date-time values: full, short, relative or long.
 */
namespace Privobex.Otter.Web
{
    public enum DateTimeFormat
    {
        Full,
        Short,
        Relative,
        Long
    }
}

/*
 * Info box kinds. None is last here, so the zero default is Info.
 */
namespace Privobex.Web.Controls
{
    public enum InfoBoxType
    {
        Info,
        Warning,
        Error,
        Success,
        None
    }
}

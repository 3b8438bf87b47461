/*
 * Info block kinds, which add run states such as Pending and Executing.
 */
using System.Web;

namespace Privobex.Web.Controls
{
    public enum InfoBlockType
    {
        None,
        Info,
        Warning,
        Error,
        Success,
        Drifted,
        Pending,
        Executing,
        Unknown,
    }
}

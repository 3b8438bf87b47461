/*
 * Status values with fixed numbers. Success is 0, so it is the default.
 */
using System.Web;

namespace Privobex.Web.DP
{
    public enum DpStatusType
    {
        Success = 0,
        NotApplicable = 1,
        Pending = 2,
        Loading = 3,
        Warning = 4,
        Failed = 5,
    }
}

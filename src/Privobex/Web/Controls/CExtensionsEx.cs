using System.Web;
using static Privobex.PrivobexLib.Util;

namespace Privobex.Web.Controls
{
    /// <summary>
    /// Builds the onclick scripts of modal openers and action posters; the functions they call are
    /// in inedojq_frameddialog.js and inedojq_actionhyperlink.js.
    /// </summary>
    internal static class CExtensionsEx
    {
        public static string BuildOnClickAttribute(IModalOpener opener)
        {
            // updateData is sent only when UpdateOnClose has a Target, and is null otherwise even
            // if Data is set. The trailing "return false" keeps the link from navigating to its
            // href.
            return "inedojq_frameddialog(this.href," + JavaScript.ToJson(new
            {
                width = opener.ModalWidth,
                height = opener.ModalHeight,
                resizable = opener.Resizable,
                refreshOnClose = opener.RefreshOnClose,
                redirectOnClose = opener.RedirectToOnClose,
                updateSelector = opener.UpdateOnClose?.GetSelector(),
                updateData = opener.UpdateOnClose?.Target != null ? opener.UpdateOnClose.Data : null
            }) + ");return false;";
        }
        public static string BuildActionPostAttribute(IActionPoster poster)
        {
            // Here the function's result is returned, so the link navigates only when
            // inedojq_actionhyperlink does not return false.
            return "return inedojq_actionhyperlink(this.href," + JavaScript.ToJson(new
            {
                confirm = poster.ConfirmationMessage,
                refreshOnClose = poster.RefreshOnClose,
                redirectOnClose = poster.RedirectToOnClose,
                updateSelector = poster.UpdateOnClose?.GetSelector(),
                updateData = poster.UpdateOnClose?.Target != null ? poster.UpdateOnClose.Data : null
            }) + ");";
        }
    }
}

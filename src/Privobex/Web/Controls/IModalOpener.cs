/*
 * Modal size, resizing and on-close settings that OpenModalButtonLink implements and passes to
 * CExtensionsEx.BuildOnClickAttribute.
 */
using System.Web;
using System.Web.UI;
using static Privobex.PrivobexLib.Util;
using Privobex.Web.Controls.ButtonLinks;

namespace Privobex.Web.Controls
{
    internal interface IModalOpener
    {
        int ModalWidth { get; set; }
        int ModalHeight { get; set; }
        bool Resizable { get; set; }
        bool RefreshOnClose { get; set; }
        string RedirectToOnClose { get; set; }
        PartialRenderDirective UpdateOnClose { get; set; }
    }
}

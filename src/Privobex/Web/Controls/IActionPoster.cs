/*
 * Close behavior, action handler and confirmation settings that ActionButtonLink exposes for
 * CExtensionsEx.BuildActionPostAttribute.
 */
using System.Web;
using System.Web.UI;
using Privobex.Web.Controls.ButtonLinks;

namespace Privobex.Web.Controls
{
    internal interface IActionPoster
    {
        bool RefreshOnClose { get; set; }
        string RedirectToOnClose { get; set; }
        PartialRenderDirective UpdateOnClose { get; set; }
        ActionHandlerDirective ActionHandler { get; set; }
        string ConfirmationMessage { get; set; }
    }
}

/*
 * A button link that registers the framed-dialog script. When it renders, it sets its onclick from
 * CExtensionsEx.BuildOnClickAttribute, passing itself so the builder can read the modal size,
 * resizing and on-close settings.
 */
using System.Web.UI;
using Privobex.Web.ClientResources;

namespace Privobex.Web.Controls.ButtonLinks
{
    /// <summary>
    /// Button that will reference a page that will be loaded on a modal dialog box.
    /// </summary>
    public class OpenModalButtonLink : ButtonLink , IModalOpener
    {
        public OpenModalButtonLink() { }
        public OpenModalButtonLink(string href, string text) : base(href, text) { }

        /// <summary>
        /// Starts as a directive with Data "no-data" and a null Target instead of null, so it has a
        /// value even if no caller assigns it.
        /// </summary>
        public PartialRenderDirective UpdateOnClose { get; set; } = new PartialRenderDirective { Data = "no-data", Target = null };
        public int ModalWidth { get; set; }
        public int ModalHeight { get; set; }
        public bool Resizable { get; set; }
        public bool RefreshOnClose { get; set; }
        public string RedirectToOnClose { get; set; }

        protected override void AddRequiredClientResources(IClientResourceHost host)
        {
            host.IncludeClientResource(ValdeTorCR.inedojq_frameddialog);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // Set before the base call, so the onclick is in Attributes when ButtonLink adds its
            // class and writes the attributes.
            this.Attributes["onclick"] = CExtensionsEx.BuildOnClickAttribute(this);
            base.AddAttributesToRender(writer);
        }
    }
}

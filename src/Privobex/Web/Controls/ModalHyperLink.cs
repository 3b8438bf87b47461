/*
 * An anchor that registers the framed-dialog client resource. Its onclick is set from
 * CExtensionsEx.BuildOnClickAttribute, which receives the link itself and so has access to the
 * size, resize and on-close properties.
 */
using System.Web;
using System.Web.UI;
using Privobex.Web.ClientResources;
using Privobex.Web.Controls.SimpleHtml;


namespace Privobex.Web.Controls
{
    public class ModalHyperLink : A, IModalOpener
    {
        /// <summary>
        /// Defaults to a directive with no target and Data "no-data". Because data is set, reading
        /// Data never falls back to Target.ID.
        /// </summary>
        public PartialRenderDirective UpdateOnClose { get; set; } = new PartialRenderDirective { Data = "no-data", Target = null };

        public ModalHyperLink()
            : base()
        {
        }
        public ModalHyperLink(object content)
            : base(content)
        {
        }
        public ModalHyperLink(params object[] content)
            : base(content)
        {
        }
        public ModalHyperLink(string href, string text)
            : base(href, text)
        {
        }
        public ModalHyperLink(string href, string text, object content)
            : base(href, text, content)
        {
        }
        public ModalHyperLink(string href, string text, params object[] content)
            : base(href, text, content)
        {
        }

        public int ModalWidth { get; set; }

        public int ModalHeight { get; set; }

        public bool Resizable { get; set; }

        public bool RefreshOnClose { get; set; }

        public string RedirectToOnClose { get; set; }

        protected override void AddRequiredClientResources(IClientResourceHost host)
        {
            // Registers only the framed-dialog resource, and the base method is not called here.
            host.IncludeClientResource(ValdeTorCR.inedojq_frameddialog);
            
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // Set just before attributes are written, so the handler reflects property values at
            // render time and overwrites any onclick assigned earlier.
            base.Attributes["onclick"] = CExtensionsEx.BuildOnClickAttribute(this);

            base.AddAttributesToRender(writer);
        }
    }
}

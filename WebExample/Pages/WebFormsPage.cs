using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Privobex.Web.ClientResources;
using Privobex.Web.Controls;
using Privobex.Web.Controls.ButtonLinks;
using Privobex.Web.Controls.Layout;
using Privobex.Web.Controls.SimpleHtml;
using Privobex.Web.PageFree;

namespace WebExample.Pages
{
    /// <summary>
    /// A WebForms page on PrivobexPageBase with the framework's controls.
    /// </summary>
    [CanonicalUrl("/webforms")]
    public sealed class WebFormsPage : PrivobexPageBase
    {
        protected override void CreateChildControls()
        {
            this.Title = "WebForms example";
            this.IncludeClientResource(ValdeTorCR.ValdeTorSimplePage);

            // A WebForms Button has to sit inside a server form, so every control goes into this
            // one.
            var form = new HtmlForm { ID = "main" };
            form.Controls.Add(InfoBox.Info("Rendered by PrivobexPageBase."));
            form.Controls.Add(new StyledTable(new Tr(new Th("Control"), new Td("Rendered"))));
            form.Controls.Add(new ValidatingTextBox { ID = "city", Required = true, DefaultText = "City" });
            form.Controls.Add(new Button { ID = "save", Text = "Save" });
            // Opens the regex-mapped ItemPage, which is declared as a modal page.
            form.Controls.Add(new OpenModalButtonLink("/items/7", "Open item 7"));
            this.MainContent.Add(form);
        }
    }
}

/*
 * A div that gets the action-button-container class when its attributes are rendered, with
 * constructor content passed to Div unchanged.
 */
using System.Web;
using System.Web.UI;
using Privobex.Web.Controls.SimpleHtml;

namespace Privobex.Web.Controls.Layout
{
    public class ActionButtonContainer : Div
    {
        public ActionButtonContainer() : base() { }
        public ActionButtonContainer(params object[] content) : base(content) { }
        public ActionButtonContainer(object content) : base(content) { }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            AddClass("action-button-container", true);

            base.AddAttributesToRender(writer);
        }
    }
}

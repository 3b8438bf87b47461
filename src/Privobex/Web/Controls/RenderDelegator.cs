/*
 * Turns a callback that writes to an HtmlTextWriter into a control, so a method such as a simple
 * control's WriteHtml can sit in a control tree.
 */
using System.Web.UI;

namespace Privobex.Web.Controls
{
    [UndisclosedAttribute]
    public class RenderDelegator : Control, ISimpleControl
    {
        public delegate void RenderHandler(HtmlTextWriter writer);

        private RenderHandler renderDelegate;
        public RenderDelegator(RenderHandler renderHandler)
        {
            if(renderHandler == null)
                throw new System.ArgumentNullException(nameof(renderHandler));

            this.renderDelegate = renderHandler;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if(this.Visible)
                this.renderDelegate(writer);
        }

		void ISimpleControl.WriteHtml(HtmlTextWriter writer)
		{
			// Goes through the virtual Render, so a subclass's wrapping also applies when this is
			// written as a simple control.
			this.Render(writer);
		}
    }
}

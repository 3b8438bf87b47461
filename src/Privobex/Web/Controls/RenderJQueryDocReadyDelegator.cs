using System.Web.UI;
using Privobex.Web.ClientResources;

namespace Privobex.Web.Controls
{
    /// <summary>
    /// Collection which wraps delegate rendering in a $(function(){}); block so
    /// rendering is delayed until document loads/becomes ready.
    /// </summary>
    public class RenderJQueryDocReadyDelegator : RenderDelegator
    {
        public RenderJQueryDocReadyDelegator(RenderHandler renderHandler) : base(renderHandler) { }

        /// <summary>
        /// Writes nothing when hidden, and the delegate's code runs only once the document is
        /// ready.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if(this.Visible)
            {
                writer.Write("<script type=\"text/javascript\">");
                writer.Write("$(function(){");

                base.Render(writer);

                writer.Write("});");
                writer.Write("</script>");
            }
        }
    }
}

/*
 * Wraps the output of a render callback in an opening and closing script tag, and writes nothing
 * when the control is hidden.
 */
using System.Web.UI;
using Privobex.Web;
using Privobex.Web.ClientResources;

namespace Privobex.Web.Controls
{
    /// <summary>
    /// Control which renders delegates in "&lt;script type="text/javascript"&gt;"
    /// </summary>
    public class RenderClientScriptDelegator : RenderDelegator
    {
        public RenderClientScriptDelegator(RenderHandler renderHandler) : base(renderHandler) { }

        protected override void Render(HtmlTextWriter writer)
        {
            if(this.Visible)
            {
                writer.Write("<script type=\"text/javascript\">");
                // The base class checks Visible again before it calls the callback.
                base.Render(writer);
                writer.Write("</script>");
            }
        }
    }
}

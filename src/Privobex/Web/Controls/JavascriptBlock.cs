/*
 * A control that writes ScriptText inside a script element, both when rendered as a web control
 * and when called through ISimpleControl.WriteHtml.
 */
using System.Web.UI;

namespace Privobex.Web.Controls
{
    [Undisclosed]
    public sealed class JavascriptBlock : System.Web.UI.Control, ISimpleControl
    {
        public JavascriptBlock()
            : base()
        {
        }
        public JavascriptBlock(string scriptText)
        {
            this.ScriptText = scriptText;
        }

        public string ScriptText { get; set; }

        public void WriteHtml(HtmlTextWriter writer)
        {
            writer.WriteLine("<script type=\"text/javascript\">");
            // Written without encoding, and a null ScriptText leaves an empty line between the
            // tags.
            writer.WriteLine(this.ScriptText);
            writer.WriteLine("</script>");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            this.WriteHtml(writer);
        }
    }
}

/*
 * A control that writes StyleText inside a style element, through either Render or
 * ISimpleControl.WriteHtml.
 */
using System.Web.UI;

namespace Privobex.Web.Controls
{
    [Undisclosed]
    public sealed class StyleBlock : Control, ISimpleControl
    {
        public StyleBlock()
            : base()
        {
        }
        public StyleBlock(string styleText)
        {
            this.StyleText = styleText;
        }

        public string StyleText { get; set; }

        public void WriteHtml(HtmlTextWriter writer)
        {
            writer.WriteLine("<style type=\"text/css\">");
            // Written without encoding, and a null StyleText leaves an empty line between the
            // tags.
            writer.WriteLine(this.StyleText);
            writer.WriteLine("</style>");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            this.WriteHtml(writer);
        }
    }
}

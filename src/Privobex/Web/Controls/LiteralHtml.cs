/*
 * Holds a piece of text as a control and writes it either raw or HTML-encoded, with implicit
 * conversions to and from the framework's LiteralControl.
 */
using System.Web;
using System.Web.UI;

namespace Privobex.Web.Controls
{
    public sealed class LiteralHtml : Control, ISimpleControl
    {
        public LiteralHtml()
        {
        }
        public LiteralHtml(string text)
        {
            this.Text = text;
        }
        public LiteralHtml(string text, bool writeEncoded)
        {
            this.Text = text;
            this.WriteEncoded = writeEncoded;
        }

        public string Text { get; set; }
        public bool WriteEncoded { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
	        this.WriteHtml(writer);
        }
		public void WriteHtml(HtmlTextWriter writer)
		{
			// With WriteEncoded false the text goes out as-is, so markup in it renders; with true,
			// "<b>" is written as "&lt;b&gt;".
			writer.Write(this.WriteEncoded ? HttpUtility.HtmlEncode(this.Text) : this.Text);
		}

        /// <summary>
        /// Only Text crosses these conversions; a LiteralHtml made from a LiteralControl has
        /// WriteEncoded false.
        /// </summary>
        public static implicit operator LiteralControl(LiteralHtml value)
        {
            return new LiteralControl(value.Text);
        }
        public static implicit operator LiteralHtml(LiteralControl value)
        {
            return new LiteralHtml(value.Text);
        }
    }
}

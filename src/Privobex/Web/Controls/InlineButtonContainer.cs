/*
 * A span that gets the inline-button-container class, plus small when Small is true, with the
 * classes applied while its attributes are rendered.
 */
using System;
using System.Web;
using System.Web.UI;
using Privobex.Web.Controls.SimpleHtml;


namespace Privobex.Web.Controls
{
    public class InlineButtonContainer : Span
    {
        public InlineButtonContainer() : base() { }
        public InlineButtonContainer(params object[] content) : base(content) { }
        public InlineButtonContainer(object content) : base(content) { }

        public bool Small { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            this.AddClass("inline-button-container", true);
            // Classes are set just before the base writes attributes, so Small can change any time
            // before rendering.
            if (this.Small) this.AddClass("small");

            base.AddAttributesToRender(writer);
        }
    }
}

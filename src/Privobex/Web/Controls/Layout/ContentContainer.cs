/*
 * Main content area: a div with class content, nested inside an outer content-container div that
 * Write adds.
 */
using System;
using System.Web;
using System.Web.UI;
using Privobex.Web.Controls.SimpleHtml;

namespace Privobex.Web.Controls.Layout
{
    public sealed class ContentContainer : Element
    {
        public ContentContainer() : base("div") { }
        public ContentContainer(object content) : base("div", content) { }
        public ContentContainer(params object[] content) : base("div", content) { }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            this.AddClass("content", true);

            base.AddAttributesToRender(writer);
        }

        protected override void Write(HtmlTextWriter writer, Action<HtmlTextWriter> innerStrategy)
        {
            // Checked here because the outer div is written by this method.
            if (!this.Visible)
                return;

            writer.WriteLine(@"<div class=""content-container"">");
            writer.Indent++;

            base.Write(writer, innerStrategy);

            writer.Indent--;
            writer.WriteLine("</div>");
        }
    }
}

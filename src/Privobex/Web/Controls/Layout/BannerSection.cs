/*
 * A div with class banner-section holding content. When Label is non-empty, an HTML-encoded label
 * element comes before the content.
 */
using System;
using System.Web;
using System.Web.UI;
using Privobex.Web.Controls.SimpleHtml;

namespace Privobex.Web.Controls.Layout
{
    public sealed class BannerSection : Element
    {
        public BannerSection() : base("div") { }
        public BannerSection(params object[] content) : base("div", content) { }
        public BannerSection(object content) : base("div", content) { }

        /// <summary>
        /// A lone string argument binds here rather than to the object overload, so it becomes the
        /// label, not content.
        /// </summary>
        public BannerSection(string label) : base("div")
        {
            this.Label = label;
        }
        public BannerSection(string label, params object[] content) : base("div", content)
        {
            this.Label = label;
        }
        public BannerSection(string label, object content) : base("div", content)
        {
            this.Label = label;
        }

        public string Label { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            this.AddClass("banner-section", true);

            base.AddAttributesToRender(writer);
        }

        protected override void WriteInner(HtmlTextWriter writer, Action<HtmlTextWriter> innerStrategy)
        {
            // The label goes before the children, and both null and empty skip it.
            if (!string.IsNullOrEmpty(this.Label))
            {
                writer.Write("<label>");
                writer.WriteEncodedText(this.Label);
                writer.WriteLine("</label>");
            }

            base.WriteInner(writer, innerStrategy);
        }
    }
}

/*
 * Page banner: a div with class content, holding BannerSection children and wrapped in two outer
 * divs, banner-wrapper and "content-container banner". Constructors that take a title put an H1 in
 * its own leading section ahead of any other sections.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Privobex.Web.Controls.SimpleHtml;

namespace Privobex.Web.Controls.Layout
{
    public sealed class Banner : Element
    {
        public Banner() : base("div") { }
        public Banner(string titleSection) : base("div", new BannerSection(new H1(titleSection))) { }
        /// <summary>
        /// The title section comes first, followed by the given sections as a single nested content
        /// item.
        /// </summary>
        public Banner(string titleSection, params BannerSection[] content) : base("div", new object[] { new BannerSection(new H1(titleSection)), content }) { }
        public Banner(string titleSection, IEnumerable<BannerSection> content) : base("div", new object[] { new BannerSection(new H1(titleSection)), content }) { }
        public Banner(params BannerSection[] content) : base("div", content) { }
        public Banner(IEnumerable<BannerSection> content) : base("div", content) { }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            this.AddClass("content", true);

            base.AddAttributesToRender(writer);
        }

        protected override void Write(HtmlTextWriter writer, Action<HtmlTextWriter> innerStrategy)
        {
            // Checked here because the two wrapper divs are written by this method, not by the
            // base.
            if (!this.Visible)
                return;

            writer.WriteLine(@"<div id=""banner-wrapper"">");
            writer.Indent++;

            writer.WriteLine(@"<div class=""content-container banner"">");
            writer.Indent++;

            base.Write(writer, innerStrategy);

            // Indent is restored in reverse order so each closing tag lines up with its opener.
            writer.Indent--;
            writer.Write("</div>");

            writer.Indent--;
            writer.Write("</div>");
        }
    }
}

/*
 * A ul with the item-pick-list class. Each PickListItem renders as a single anchor holding an
 * encoded heading and description, and Items exposes the children typed as PickListItem.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Web.UI;
using Privobex.Web.Controls.SimpleHtml;

namespace Privobex.Web.Controls.Layout
{
    public class PickListItem : Li
    {
        public PickListItem(string href, string title, string description)
        {
            this.Href = href;
            this.Title = title;
            this.Description = description;
        }

        public string Href { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string IconUrl { get; set; }
        public bool NavigateParent { get; set; }

        /// <summary>
        /// Writes an anchor as the item's content. Attributes queued with AddAttribute are consumed
        /// by RenderBeginTag, so they must come first, and innerStrategy and child controls are not
        /// written.
        /// </summary>
        protected override void WriteInner(HtmlTextWriter writer, Action<HtmlTextWriter> innerStrategy)
        {
            writer.AddAttribute("href", this.Href);
            writer.AddAttribute("title", this.Title);

            // "_top" loads the link in the topmost browsing context, outside any enclosing frame.
            if (this.NavigateParent)
                writer.AddAttribute("target", "_top");

            writer.RenderBeginTag("a");
            writer.WriteLine();

            writer.Indent++;
            // Title and Description are HTML-encoded before going into the heading and paragraph.
            writer.WriteLine(string.Format("<h3>{0}</h3>", WebUtility.HtmlEncode(this.Title)));
            writer.WriteLine(string.Format("<p>{0}</p>", WebUtility.HtmlEncode(this.Description)));
            writer.Indent--;

            writer.RenderEndTag();
            writer.WriteLine();
        }
    }


    public class PickList : Ul
    {
        public PickList() { }
        public PickList(params PickListItem[] listItems) : base(listItems) { }
        public PickList(IEnumerable<PickListItem> listItems) : base(listItems) { }

        protected override void AddAttributesToRender(System.Web.UI.HtmlTextWriter writer)
        {
            this.AddClass("item-pick-list", true);

            base.AddAttributesToRender(writer);
        }

        public ControlCollectionWrapper<PickListItem> Items
        {
            // A new wrapper over this list's children is created on each access.
            get { return new ControlCollectionWrapper<PickListItem>(this); }
        }
    }
}

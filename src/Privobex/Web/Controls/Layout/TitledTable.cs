using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Privobex.Web.Controls.Layout
{
    /// <summary>
    /// A StyledTable with custom-styled title bar.
    /// </summary>
    public class TitledTable : StyledTable
    {
        /// <summary>
        /// Kept so Write can find the bar again after it has been taken out of Controls.
        /// </summary>
        private TitledTableBar titleBar;

        /// <summary>
        /// Creates a new instance of <see cref="TitledTable"/> with the specified <see cref="TitledTableBar"/> injected into its children/
        /// </summary>
        /// <param name="bar"></param>
        public TitledTable(TitledTableBar bar)
        {
            // The bar goes in at index 0 so it comes before any content the base constructor
            // added. Write removes it again before rendering the body.
            this.Controls.AddAt(0, bar);
            this.titleBar = bar;
        }
        /// <summary>
        /// Creates a new instance of <see cref="TitledTable"/> with the specified content and <see cref="TitledTableBar"/> injected into its children/
        /// </summary>
        /// <param name="bar"></param>
        /// <param name="content"></param>
        public TitledTable(TitledTableBar bar, object content)
            :base(content)
        {
            // Inserted after base(content) has run, so index 0 places the bar ahead of the
            // content.
            this.Controls.AddAt(0, bar);
            this.titleBar = bar;
        }

        /// <summary>
        /// Creates a new instance of <see cref="TitledTable"/> with the specified content and <see cref="TitledTableBar"/> injected into its children/
        /// </summary>
        /// <param name="bar"></param>
        /// <param name="content"></param>
        public TitledTable(TitledTableBar bar, params object[] content)
            : base(content)
        {
            // Same ordering rule as the single-content constructor: the base adds the content
            // first, then the bar takes index 0.
            this.Controls.AddAt(0, bar);
            this.titleBar = bar;
        }

        /// <summary>
        /// Output shape: a "titled-table-container" div holding the title bar, then the table
        /// itself.
        /// </summary>
        protected override void Write(System.Web.UI.HtmlTextWriter writer, Action<HtmlTextWriter> innerStrategy)
        {
            // The bar is detached first so the base table rendering does not emit it a second time
            // inside the table. After the first render, the bar is no longer a child control.
            this.Controls.Remove(this.titleBar);
            writer.WriteLine("<div class=\"titled-table-container\">");
            writer.Indent++;
            // With a Page the bar goes through the normal Web Forms render path. Without one, such
            // as when the table is built outside a page, it writes its own HTML directly.
            if (this.Page != null)
                this.titleBar.RenderControl(writer);
            else
                this.titleBar.WriteHtml(writer);
            base.Write(writer, innerStrategy);
            writer.Indent--;
            writer.WriteLine("</div>");
        }

    }
    /// <summary>
    /// The title-bar for a <see cref="TitledTable"/>.
    /// </summary>
    public class TitledTableBar : Element
    {
        /// <summary>
        /// The title text displayed in this <see cref="TitledTableBar"/>.
        /// </summary>
        public string TitleText { get; }
        /// <summary>
        /// Initializes a new instance of the <see cref="TitledTableBar"/> class.
        /// </summary>
        /// <param name="titleText">The title text.</param>
        public TitledTableBar(string titleText)
            : base("uninclused")
        {
            this.TitleText = titleText;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TitledTableBar"/> class.
        /// </summary>
        /// <param name="titleText">The title text.</param>
        /// <param name="content">The content.</param>
        public TitledTableBar(string titleText, params object[] content)
            : base("uninclused", content)
        {
            this.TitleText = titleText;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TitledTableBar"/> class.
        /// </summary>
        /// <param name="titleText">The title text.</param>
        /// <param name="content">The content.</param>
        public TitledTableBar(string titleText, object content)
            : base("uninclused", content)
        {
            this.TitleText = titleText;
        }

        /// <summary>
        /// A null bar converts to a null string rather than throwing.
        /// </summary>
        public static implicit operator string(TitledTableBar from)
        {
            return from?.TitleText;
        }

        /// <summary>
        /// Lets a plain string be passed wherever a bar is expected, such as new
        /// TitledTable("Servers"). The result is a bar with that title and no child controls.
        /// </summary>
        public static implicit operator TitledTableBar(string titleText)
        {
            return new TitledTableBar(titleText);
        }

        /// <summary>
        /// The title is HTML-encoded. The "controls" div is written only when child content exists,
        /// so a title-only bar emits just the h2.
        /// </summary>
        protected override void Write(System.Web.UI.HtmlTextWriter writer, Action<HtmlTextWriter> innerStrategy)
        {
            writer.Write("<h2>");
            writer.WriteEncodedText(this.TitleText);
            writer.WriteLine("</h2>");
            if (this.Controls.Count > 0)
            {
                writer.WriteLine("<div class=\"controls\">");
                writer.Indent++;
                innerStrategy(writer);
                writer.Indent--;
                writer.WriteLine("</div>");
            }
        }
    }
}

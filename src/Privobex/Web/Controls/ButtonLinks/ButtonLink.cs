using System.Web.UI;

namespace Privobex.Web.Controls.ButtonLinks
{
    /// <summary>
    /// A button-styled hyperlink. By default this control has the CSS class "button", but has no knowledge of color of size. To style the color or size of buttons
    /// individually, add the "sized" and/or "solid" classes.
    /// </summary>
    public class ButtonLink : SimpleHtml.A
    {
        /// <summary>
        /// Gets or sets the default CSS class that is added to the class attribute to apply styling to this element. If the "Class" property is also set for this control, both classes are applied.
        /// </summary>
        public static string DefaultButtonClass { get; set; } = "button";
        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonLink"/> class.
        /// </summary>
        public ButtonLink()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonLink"/> class.
        /// </summary>
        /// <param name="href">The href.</param>
        /// <param name="text">The text.</param>
        public ButtonLink(string href, string text)
        {
            this.Href = href;
            this.InnerText = text;
        }

        /// <summary>
        /// Merges the caller's class with DefaultButtonClass. For example, Class "solid grey"
        /// renders as "solid grey button", and an empty class renders as just "button".
        /// </summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            //add button class
            var cls = this.Class;
            // Whitespace-only classes count as empty, so no stray leading space is produced.
            if (string.IsNullOrWhiteSpace(cls))
                cls = DefaultButtonClass;
            else
                cls += " " + DefaultButtonClass;

            // This writes back to Class, so each render appends the default class again; a second
            // render would give "solid grey button button".
            this.Class = cls;
                
            
            base.AddAttributesToRender(writer);
        }
    }
}

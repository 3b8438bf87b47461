using System.Web;
using System.Web.UI;

namespace Privobex.Web.Controls.ButtonLinks
{
    /// <summary>
    /// Button that opens the specified hyperlink in a popup window.
    /// </summary>
    public class PopupButtonLink : ButtonLink
    {
        public PopupButtonLink() { }
        /// <summary>
        /// Gets or sets a value indicating whether the popup window is resizable.
        /// </summary>
        public bool PopupWindowResizable { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether the popup window has scroll bars.
        /// </summary>
        public bool PopupWindowScrollBars { get; set; } = true;

        /// <summary>
        /// Gets or sets the window target.
        /// </summary>
        public string PopupWindowTarget { get; set; } = "_blank";

        /// <summary>
        /// Gets or sets the width of the popup window.
        /// </summary>
        public int WindowWidth { get; set; } = 640;

        /// <summary>
        /// Gets or sets the height of the popup window.
        /// </summary>
        public int WindowHeight { get; set; } = 480;

        /// <summary>
        /// True if the popup window should be the width/height of 80% of the screen
        /// </summary>
        public bool AutoSizePopupToScreenWidth { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            var sb = new System.Text.StringBuilder();
            // The URL is JavaScript-string-encoded because it is embedded in a single-quoted
            // literal. An empty target falls back to "_blank" in the browser.
            sb.AppendFormat("'{0}', ", HttpUtility.JavaScriptStringEncode(this.Href));
            sb.AppendFormat("'{0}' || '_blank', ", this.PopupWindowTarget);
            // With auto-size on, the quotes break out of the features string so the browser
            // computes 80% of the screen. For example, on a 1920x1080 screen this gives
            // width=1536,height=864, and WindowWidth and WindowHeight are ignored.
            sb.AppendFormat("'width={0},height={1},toolbar=no,menubar=no,scrollbars={2},location=no,status=no,resizable={3}'",
                this.AutoSizePopupToScreenWidth ? "' + 0.8 * screen.width + '" : this.WindowWidth.ToString(),
                this.AutoSizePopupToScreenWidth ? "' + 0.8 * screen.height + '" : this.WindowHeight.ToString(),
                this.PopupWindowScrollBars ? "yes" : "no",
                this.PopupWindowResizable ? "yes" : "no"
                );
            // The trailing "return false" stops the link's own navigation, so only the popup
            // opens.
            this.Attributes["onclick"] = string.Format("window.open({0});return false;", sb);
            base.AddAttributesToRender(writer);
        }
    }
}

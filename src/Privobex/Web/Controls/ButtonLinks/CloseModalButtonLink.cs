namespace Privobex.Web.Controls.ButtonLinks
{
    /// <summary>
    /// Button that closes a modal dialog box when clicked.
    /// </summary>
    public class CloseModalButtonLink : ButtonLink
    {
        /// <summary>
        /// Initializes a new instance of <see cref="CloseModalButtonLink"/>.
        /// </summary>
        public CloseModalButtonLink()
        {
        }
        /// <summary>
        /// Text only; the link has no Href of its own, and closing is done entirely by the onclick.
        /// </summary>
        public CloseModalButtonLink(string text)
        {
            this.InnerText = text;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the parent window will reload the current page.
        /// </summary>
        public bool TriggerRefresh { get; set; }

        protected override void AddAttributesToRender(System.Web.UI.HtmlTextWriter writer)
        {
            // Runs inside the dialog's iframe. It does nothing unless the parent page loaded the
            // framed-dialog plugin. Otherwise it finds its own iframe by window.name, raises
            // dialogclose with the refresh flag, blanks the frame and removes it.
            this.Attributes["onclick"] = "if (parent.jQuery && parent.jQuery.fn.inedojq_frameddialog) parent.jQuery('iframe[name=\"' + window.name + '\"]').trigger('dialogclose',{refreshOnClose:" +
                (this.TriggerRefresh ? "true" : "false") +
                "}).attr('src','about:blank').remove();";
            base.AddAttributesToRender(writer);
        }
    }
}

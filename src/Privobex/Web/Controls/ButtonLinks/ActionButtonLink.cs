using System.Web;
using System.Web.UI;
using Privobex.Web.ClientResources;

namespace Privobex.Web.Controls.ButtonLinks
{
    /// <summary>
    /// A button-styled link that posts an ActionHandler to the server that will raise server-side events when queried.
    /// </summary>
    public sealed class ActionButtonLink : ButtonLink, IActionPoster
    {
        /// <summary>
        /// Parameterless form for markup use; with no ActionHandler set, the link renders as a
        /// plain button link.
        /// </summary>
        public ActionButtonLink()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionButtonLink"/> class.
        /// </summary>
        /// <param name="actionHandler">The action handler.</param>
        /// <param name="text">The text.</param>
        public ActionButtonLink(ActionHandlerDirective actionHandler, string text)
        {
            this.ActionHandler = actionHandler;
            this.InnerText = text;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to trigger a page refresh when a <see cref="FramedDialog"/> is closed.
        /// </summary>
        public bool RefreshOnClose { get; set; }
        /// <summary>
        /// Gets or sets the redirect URL that is set when a <see cref="FramedDialog"/> is closed.
        /// </summary>
        public string RedirectToOnClose { get; set; }
        /// <summary>
        /// Gets or sets the <see cref="PartialRenderDirective"/> settings for data sent when a <see cref="FramedDialog"/> is closed.
        /// </summary>
        public PartialRenderDirective UpdateOnClose { get; set; }

        /// <summary>
        ///Gets or sets the action handler that should be invoked.
        /// </summary>
        public ActionHandlerDirective ActionHandler { get; set; }
        public string ConfirmationMessage { get; set; }

        /// <summary>
        /// The action-hyperlink script must be on the page, because the onclick built below calls
        /// into it.
        /// </summary>
        protected override void AddRequiredClientResources(Web.ClientResources.IClientResourceHost host)
        {
            host.IncludeClientResource(ValdeTorCR.inedojq_actionhyperlink);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // With no handler, no onclick is added and any Href already set is kept.
            if (this.ActionHandler == null) { base.AddAttributesToRender(writer); return; }
            
            // Href is overwritten with the handler's URL, so a value set by the caller is lost
            // whenever a handler exists. The onclick posts the action using this control's close,
            // confirmation and update settings.
            this.Href = ActionHandler.NavigateUrl;
            this.Attributes["onclick"] = CExtensionsEx.BuildActionPostAttribute(this);
            base.AddAttributesToRender(writer);
        }
    }
}

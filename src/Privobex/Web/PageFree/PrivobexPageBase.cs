/*
 * Serves as the base for the application's pages. The constructor makes two placeholders, head and
 * main, the page's only children; the head one renders the client resource manager's HTML and, on
 * modal pages, the modal init script. Derived pages fill MainContent and HeadContent in
 * CreateChildControls, because the inherited Controls member is hidden. Render chooses among three
 * outputs: the close-window page when CloseModalOptions is set, a single control when the
 * partial-render header is present, or else the full faux master page with the placeholders and
 * page values substituted in.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Privobex.Web.ClientResources;
using Privobex.Web.Controls;

namespace Privobex.Web.PageFree
{
    /// <summary>
    /// Used as the base for a page object used in PrivobexLib applications.
    /// </summary>
    [Undisclosed]
#pragma warning disable CA1063 // Implement IDisposable Correctly
    public abstract class PrivobexPageBase : Page, IPrivobexPage, IClientResourceHost, IMandatoryClientIdPolicyContainer
    {
        private ClientResourceManager ctlClientResourceManager;
        private Control ctlHeadContent = new StandardContentPlaceHolder();
        private Control ctlMainContent = new StandardContentPlaceHolder();

        protected PrivobexPageBase()
        {
            // Client resources are served under /resources, and MapDiskPath turns those paths into
            // disk paths.
            this.ctlClientResourceManager = new ClientResourceManager("/resources", this.MapDiskPath);
            this.ctlHeadContent.Controls.Add(new RenderDelegator(this.ctlClientResourceManager.WriteHtml));
            // Calling IsModal inside the constructor works because it reads only the runtime
            // type's attributes, not request data.
            if (this.IsModal())
            {
                this.IncludeClientResource(ValdeTorCR.inedojq_initmodal);
                this.ctlHeadContent.Controls.Add(new RenderJQueryDocReadyDelegator(this.WriteInitModal));
            }
            // The placeholders are the page's only children, so their controls take part in the
            // page's life cycle; Render places them in the faux master page.
            base.Controls.Add(this.ctlHeadContent);
            base.Controls.Add(this.ctlMainContent);
        }

        /// <summary>
        /// Abstract, so every derived page has to build its own controls.
        /// </summary>
        protected abstract override void CreateChildControls();

        public ControlCollection HeadContent => this.ctlHeadContent.Controls;
        public ControlCollection MainContent => this.ctlMainContent.Controls;
#pragma warning restore CA1063 // Implement IDisposable Correctly
        HttpContext IPrivobexPage.Context => this.Context;
        ClientResourceManager IPrivobexPage.ClientResourceManager => this.ctlClientResourceManager;

        /// <summary>
        /// Falls back to HttpContext.Current when the page's Context is null.
        /// </summary>
        private string MapDiskPath(string path) => (this.Context ?? HttpContext.Current).Server.MapPath(path);

        public virtual string GetHelpUrl() => null;
        public virtual ISimpleControl GetNavigationBar() => null;
        public virtual ISimpleControl GetNotificationBar() => null;

        /// <summary>
        /// The error-level Obsolete makes any use of Controls in derived code a compile error;
        /// base.Controls still reaches the real collection.
        /// </summary>
        [Obsolete("Use MainContent property instead.", true)]
        protected new ControlCollection Controls => this.MainContent;
        public CloseModalOptions CloseModalOptions { get; set; }
        protected virtual FauxMasterPage FauxMasterPage
        {
            // Virtual, so a derived page can pick another template, such as the one from
            // GetPopupWindowFauxMasterPage.
            get { return this.IsModal() ? this.GetModalFauxMasterPage() : this.GetNonModalFauxMasterPage(); }
        }
        bool? IMandatoryClientIdPolicyContainer.IsIdRequired => false;
        public void IncludeClientResource(IClientResource script) => this.ctlClientResourceManager.IncludeClientResource(script);
        protected override void Render(HtmlTextWriter writer)
        {
            // Order matters: requested closing wins even when the partial-render header is also
            // present.
            if (this.CloseModalOptions != null)
                this.RenderCloseWindow(writer, this.CloseModalOptions);
            else if (this.IsPartialRender())
                this.PartialRender(writer, this.Context.Request.Headers["inedojq-partialrender"]);
            else
                this.FullRender(writer);
        }
        protected virtual void FullRender(HtmlTextWriter writer)
        {
            this.FauxMasterPage.Render
            (
                writer,
                new
                {
                    title = this.Title,
                    head = this.ctlHeadContent,
                    main = this.ctlMainContent,
                    appname = PrivobexLib.ApplicationName,
                    appversion = string.Concat(PrivobexLib.ApplicationVersion.ToString(3), " (Build ", PrivobexLib.ApplicationVersion.Build, ")"),
                    year = DateTime.UtcNow.Year,
                    navbar = this.GetNavigationBar(),
                    notificationbar = this.GetNotificationBar()
                },
                this.GetAdditionalFauxMasterPageReplacements()
            );
        }
        /// <summary>
        /// The data is treated as a control ID for FindControl; a blank ID or one that isn't found
        /// falls through to a plain message with the ID HTML-encoded.
        /// </summary>
        protected virtual void PartialRender(HtmlTextWriter writer, string data)
        {
            if (!string.IsNullOrWhiteSpace(data))
            {
                var control = this.FindControl(data);
                if (control != null)
                {
                    control.RenderControl(writer);
                    return;
                }
            }

            writer.Write("PartialRender has not been implemented. (Data = " + (data != null ? HttpUtility.HtmlEncode(data) : "null") + ")");
        }
        /// <summary>
        /// parenturl becomes a quoted, JavaScript-encoded string literal or the bare word null,
        /// refresh becomes true or false, and the args are written as JSON.
        /// </summary>
        protected virtual void RenderCloseWindow(HtmlTextWriter writer, CloseModalOptions options)
        {
            this.GetCloseModalFauxMasterPage().Render
            (
                writer,
                new
                {
                    parenturl = !string.IsNullOrEmpty(options.RedirectParentUrl) ? new LiteralControl(HttpUtility.JavaScriptStringEncode(options.RedirectParentUrl, true)) : new LiteralControl("null"),
                    refresh = options.TriggerRefresh ? "true" : "false",
                    json = new LiteralControl(PrivobexLib.Util.JavaScript.ToJson(options.CloseModalArgs))
                }
            );
        }
        /// <summary>
        /// Null means no extra replacements; derived pages can build entries for them with Arg.
        /// </summary>
        protected virtual object GetAdditionalFauxMasterPageReplacements() => null;

        protected static KeyValuePair<string, object> Arg(string name, object value) => new KeyValuePair<string, object>(name, value);

        /// <summary>
        /// Writes the same call as IPrivobexPageExtensions.WriteInitModal; the constructor wraps it
        /// in a jQuery document-ready renderer.
        /// </summary>
        private void WriteInitModal(HtmlTextWriter w)
        {
            var config = this.GetType().GetCustomAttribute<ModalPageAttribute>();
            w.Write("inedojq_initmodal(");
            PrivobexLib.Util.JavaScript.WriteJson(w, new
            {
                helpUrl = AH.NullIf(this.GetHelpUrl(), string.Empty),
                minw = config != null ? AH.NullIf<int>(config.MinimumWidth, 0) : null,
                minh = config != null ? AH.NullIf<int>(config.MinimumHeight, 0) : null,
                w = config != null ? AH.NullIf<int>(config.Width, 0) : null,
                h = config != null ? AH.NullIf<int>(config.Height, 0) : null
            });
            w.Write(");");
        }
    }
}

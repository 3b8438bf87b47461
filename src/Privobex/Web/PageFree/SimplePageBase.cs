/*
 * Base for HTTP handlers that build an HTML page from control collections without the Web Forms
 * page lifecycle; each instance serves one request. ProcessRequest drives the sequence:
 * initialize, include client resources, walk the control tree to assign IDs and post keys and load
 * posted values, check and process a postback, then render. Rendering is either the full page
 * through a faux master page, a single control for a partial render, or a close-modal response.
 * Any post control in the tree makes the page wrap its main content in a form carrying a token
 * derived from the forms cookie, which the postback must echo.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI;
using Privobex.Web.ClientResources;
using Privobex.Web.Controls;
using Privobex.Web.Handlers;
using Privobex.Web.PageFree;

namespace Privobex.Web.PageFree
{
    [Undisclosed]
    public abstract partial class SimplePageBase : IHttpHandler, IPrivobexPageEx, IClientResourceHost
    {
        /// <summary>
        /// Shared by the head collection and, through IncludePageClientResources, by both content
        /// collections; it maps paths under /resources to disk through MapDiskPath.
        /// </summary>
        private ClientResourceManager ctlClientResourceManager;
        private SimpleControlCollection ctlAdditionalHeadContent = new SimpleControlCollection { IsIdRequired = false };
        private SimpleControlCollection ctlMainContent = new SimpleControlCollection { IsIdRequired = false };
        private SimpleControlCollection ctlHeadContent;
        /// <summary>
        /// Null until a postback is processed; ValidationResults then exposes it read-only and
        /// returns an empty sequence before that.
        /// </summary>
        private List<ValidationResults> validationResults;

        private bool initialized;
        /// <summary>
        /// Set by ProcessControls when it finds any post control; it decides whether a form and
        /// token are rendered and whether a postback is processed.
        /// </summary>
        private bool formRequired;

        public SimplePageBase()
        {
            this.ctlClientResourceManager = new ClientResourceManager("/resources", this.MapDiskPath);
            // GetCustomAttribute also searches base classes, matching PageTitleAttribute's
            // Inherited=true; a page with no attribute leaves Title null.
            this.Title = this.GetType().GetCustomAttribute<PageTitleAttribute>()?.Title;

            this.ctlHeadContent = new SimpleControlCollection(this.ctlClientResourceManager, this.ctlAdditionalHeadContent);
        }

        /// <summary>
        /// Not reusable, so every request needs a new instance; Context, formRequired and the
        /// validation results belong to one request.
        /// </summary>
        bool IHttpHandler.IsReusable => false;
        public string Title { get; set; }
        public ControlCollection HeadContent => this.ctlAdditionalHeadContent.Controls;
        public ControlCollection MainContent => this.ctlMainContent.Controls;
        public HttpContext Context { get; private set; }
        public CloseModalOptions CloseModalOptions { get; set; }
        public IEnumerable<ValidationResults> ValidationResults => this.validationResults?.AsReadOnly() ?? Enumerable.Empty<ValidationResults>();
        /// <summary>
        /// A POST that is a partial render does not count as a postback, so partial requests skip
        /// value loading, the token check and validation.
        /// </summary>
        public bool IsPostBack => this.Context?.Request?.RequestType == "POST" && !this.IsPartialRender();
        /// <summary>
        /// With no validators, or before any postback, the sequence is empty and All returns true.
        /// </summary>
        public bool IsValid => this.ValidationResults.All(v => v.IsValid);

        public virtual ISimpleControl GetNavigationBar() => null;
        public virtual ISimpleControl GetNotificationBar() => null;

        ClientResourceManager IPrivobexPage.ClientResourceManager => this.ctlClientResourceManager;

        /// <summary>
        /// Falls back to the ambient context when a path is mapped before ProcessRequest has set
        /// Context.
        /// </summary>
        private string MapDiskPath(string path) => (this.Context ?? HttpContext.Current).Server.MapPath(path);

        protected virtual FauxMasterPage FauxMasterPage => this.IsModal() ? this.GetModalFauxMasterPage() : this.GetNonModalFauxMasterPage();

        public virtual string GetHelpUrl() => null;
        public void IncludeClientResource(IClientResource script) => this.ctlClientResourceManager.IncludeClientResource(script);
        /// <summary>
        /// When the forms cookie is missing, a fixed placeholder is used. A post passes the check
        /// only if its hidden field holds the same value as the one derived from the cookie.
        /// </summary>
        private string FormAuthToken =>
            HashToken(this.Context?.Request.Cookies[System.Web.Security.FormsAuthentication.FormsCookieName]?.Value) ??
            "uninclused";

        /// <summary>
        /// Base64 of the SHA-256 digest of the UTF-8 bytes: 32 bytes always encode to 44
        /// characters. Null passes through so that FormAuthToken can apply its fallback.
        /// </summary>
        private static string HashToken(string value)
        {
            if (value == null)
                return null;
            using (var sha = System.Security.Cryptography.SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(value)));
        }

        void IHttpHandler.ProcessRequest(HttpContext context) => this.ProcessRequest(context);

        #region Internal Logic

        /// <summary>
        /// Order matters: ProcessControlTree sets formRequired and loads posted values before the
        /// postback check, and both the token check and the form wrapper depend on that flag.
        /// </summary>
        protected virtual void ProcessRequest(HttpContext context)
        {
            this.Context = context;

            this.Initialize();
            if (!this.initialized)
                throw new InvalidOperationException("DpPageBase was not initialized; when overriding Initialize(), make sure to call base.Initialize()");
            // If Initialize started a redirect, nothing is built or written.
            if (this.Context.Response.IsRequestBeingRedirected)
                return;

            this.IncludePageClientResources();
            this.ProcessControlTree();

            if (this.formRequired)
            {
                if (this.IsPostBack)
                    this.ProcessPostBack();

                // Added on GET and POST alike whenever a form is rendered.
                this.ctlHeadContent.Controls.Add(new RenderJQueryDocReadyDelegator(w => w.Write("AhValidation.InitializeForms();")));
            }

            // Buffering keeps output in memory, so Response.Clear in the catch can discard a
            // half-written page before the HttpException propagates.
            context.Response.BufferOutput = true;
            context.Response.ContentType = "text/html";

            try
            {
                this.Render(new HtmlTextWriter(context.Response.Output));
            }
            catch (Exception ex)
            {
                context.Response.Clear();
                throw new HttpException(ex.Message, ex);
            }
        }
        protected virtual void IncludePageClientResources()
        {
            // Modal pages get the inedojq_initmodal resource and a document-ready call to
            // WriteInitModal.
            if (this.IsModal())
            {
                this.IncludeClientResource(ValdeTorCR.inedojq_initmodal);
                this.ctlHeadContent.Controls.Add(new RenderJQueryDocReadyDelegator(this.WriteInitModal));
            }

            // Both content collections receive the same manager that the head collection was built
            // with.
            this.ctlMainContent.SetClientResources(this.ctlClientResourceManager);
            this.ctlAdditionalHeadContent.SetClientResources(this.ctlClientResourceManager);
        }
        protected virtual void Render(HtmlTextWriter writer)
        {
            // A set CloseModalOptions takes priority over everything; otherwise a normal request
            // gets the full page, and a partial render takes its target control ID from the
            // inedojq-partialrender header.
            if (this.CloseModalOptions != null)
                RenderCloseWindow(writer, this.CloseModalOptions);
            else if (!this.IsPartialRender())
                this.FullRender(writer);
            else
                this.PartialRender(writer, this.Context.Request.Headers["inedojq-partialrender"]);
            
        }
        protected virtual void FullRender(HtmlTextWriter writer)
        {
            Element mainContentElement = this.ctlMainContent;
            if (this.formRequired)
            {
                // The hidden input is named after the forms cookie and carries FormAuthToken;
                // ProcessPostBack compares the posted value with a freshly computed token.
                mainContentElement = new Element(
                    "form",
                    new ElementAttribute("method", "post"),
                    // can't include AF token control afterwards (since it has to appear in the content and therefore 
                    // won't when a control is rendered separately)
                    new Element(
                        "input",
                        new ElementAttribute("type", "hidden"),
                        new ElementAttribute("name", System.Web.Security.FormsAuthentication.FormsCookieName),
                        new ElementAttribute("value", FormAuthToken)
                    ),
                    mainContentElement
                );
            }

            this.FauxMasterPage.Render(
                writer,
                new
                {
                    Title = this.Title,
                    HeadContent = this.ctlHeadContent,
                    MainContent = mainContentElement,
                    // bottom (footer) stuff replacements
                    AppName = PrivobexLib.ApplicationName,
                    AppVersion = $"{PrivobexLib.ApplicationVersion.ToString(3)} (Build {PrivobexLib.ApplicationVersion.Build})",
                    Copyright = DateTime.UtcNow.Year,
                    // state-aware content replacements
                    NotificationBar = this.GetNotificationBar(),
                    NavigationBar = this.GetNavigationBar(),
                },
                this.GetAdditionalFauxMasterPageReplacements()
            );
        }
        protected virtual void PartialRender(HtmlTextWriter writer, string data)
        {
            if (!string.IsNullOrWhiteSpace(data))
            {
                // The header value is looked up as a control ID anywhere under MainContent; no
                // match, or a match that is not an ISimpleControl, falls through to the 500
                // response.
                var control = FindControl(this.MainContent, data) as ISimpleControl;
                if (control != null)
                {
                    control.WriteHtml(writer);
                    return;
                }
            }

            this.Context.Response.StatusCode = 500;
            // The data is HTML-encoded before it is echoed, and a missing header prints as the
            // text null.
            writer.Write("PartialRender has not been implemented. (Data = " + HttpUtility.HtmlEncode(data ?? "null") + ")");
        }
        protected virtual void RenderCloseWindow(HtmlTextWriter writer, CloseModalOptions options)
        {
            this.GetCloseModalFauxMasterPage().Render(
                writer,
                new
                {
                    RedirectParentUrl = new LiteralControl(
                        !string.IsNullOrEmpty(options.RedirectParentUrl)
                            ? HttpUtility.JavaScriptStringEncode(options.RedirectParentUrl, true)
                            : "null"
                    ),
                    TriggerRefresh = options.TriggerRefresh ? "true" : "false",
                    CloseModalArgs = new LiteralControl(Privobex.PrivobexLib.Util.JavaScript.ToJson(options.CloseModalArgs))
                }
            );
        }

        protected virtual object GetAdditionalFauxMasterPageReplacements() => null;

        #endregion

        /// <summary>
        /// Shorthand for building a name/value pair.
        /// </summary>
        protected static KeyValuePair<string, object> Arg(string name, object value) => new KeyValuePair<string, object>(name, value);

        #region Internal functions

        /// <summary>
        /// Depth-first, pre-order search; the first control whose ID equals id under case-sensitive
        /// ordinal comparison wins.
        /// </summary>
        private static Control FindControl(ControlCollection controls, string id)
        {
            foreach (Control c in controls)
            {
                if (c.ID == id)
                    return c;

                var search = FindControl(c.Controls, id);
                if (search != null)
                    return search;
            }

            return null;
        }

        /// <summary>
        /// Example: i = 2 under parent "dp0" gives "dp0_dp2" with "_" and "dp0~dp2" with "~"; with
        /// no parent the result is just "dp2".
        /// </summary>
        private static string MakeName(int i, string separator, string parent)
        {
            string result = "dp" + i;

            if (!string.IsNullOrEmpty(parent))
                result = parent + separator + result;

            return result;
        }
        /// <summary>
        /// Generated names follow tree positions, not existing IDs, because children are named
        /// under the parent's generated ID; the same tree shape therefore gets the same names on
        /// GET and POST.
        /// </summary>
        private void ProcessControls(ControlCollection controls, bool? idPolicy, string parentId, string parentKey, NameValueCollection postValues)
        {
            for (int i = 0; i < controls.Count; i++)
            {
                var c = controls[i];

                var childPolicy = idPolicy;
                // A container's own IsIdRequired overrides the inherited policy, and null means
                // inherit.
                if (c is IMandatoryClientIdPolicyContainer)
                    childPolicy = ((IMandatoryClientIdPolicyContainer)c).IsIdRequired ?? idPolicy;

                string generatedId = MakeName(i, "_", parentId);
                string generatedKey = MakeName(i, "~", parentKey);

                // IDs are filled in only where they are required and missing; existing IDs are
                // kept.
                if (childPolicy == true && string.IsNullOrEmpty(c.ID))
                    c.ID = generatedId;

                var psc = c as ISimplePostControl;
                if (psc != null)
                {
                    if (string.IsNullOrEmpty(psc.Key))
                        psc.Key = generatedKey;

                    // A key absent from the form gives SetValue null.
                    if (postValues != null)
                        psc.SetValue(postValues[psc.Key]);

                    // Any post control anywhere in the tree makes the whole page render as a form.
                    this.formRequired = true;
                }

                ProcessControls(c.Controls, childPolicy, generatedId, generatedKey, postValues);
            }
        }
        private void ProcessControlTree()
        {
            // The root policy is false, so no IDs are generated unless a container turns the
            // policy on; posted values are passed only on a postback.
            ProcessControls(
                this.MainContent,
                false,
                null,
                null,
                this.IsPostBack ? this.Context.Request.Form : null
            );
        }
        private void ProcessPostBack()
        {
            // The posted hidden field must equal the token recomputed from the current cookie; a
            // mismatch throws before any validation or processing.
            if (this.Context.Request.Form[System.Web.Security.FormsAuthentication.FormsCookieName] != this.FormAuthToken)
                throw new InvalidOperationException($"POST validation failed with token \"{this.Context.Request.Form[System.Web.Security.FormsAuthentication.FormsCookieName]}\".");

            this.validationResults = new List<ValidationResults>();

            Action<ControlCollection> doValidate = null;
            // Runs every ISimpleValidator under MainContent depth-first, including validators
            // nested inside other validators, and collects every result without stopping at the
            // first failure.
            doValidate = col =>
            {
                foreach (Control c in col)
                {
                    if (c is ISimpleValidator)
                    {
                        var validationResult = ((ISimpleValidator)c).Validate();
                        this.validationResults.Add(validationResult);
                    }
                    doValidate(c.Controls);
                }
            };

            doValidate(this.MainContent);

            // ProcessValidPost runs only when every result is valid, again over the whole tree
            // depth-first.
            if (this.IsValid)
            {
                Action<ControlCollection> processPost = null;
                processPost = col =>
                {
                    foreach (Control c in col)
                    {
                        if (c is ISimplePostControl)
                            ((ISimplePostControl)c).ProcessValidPost();
                        processPost(c.Controls);
                    }
                };

                processPost(this.MainContent);
            }
        }
        #endregion
    }
}

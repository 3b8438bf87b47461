/*
 * Base for full DP pages served as HTTP handlers with typed input and output models. A GET renders
 * a complete HTML page through a faux master page. A POST goes to the ProcessPostRequest
 * extension, which deserializes TDataIn, runs ProcessData and returns JSON. Rendering includes
 * client resources, builds the main content (embedded .html by default), generates IDs for
 * controls that require them and wraps the content in a "dp-root" div. The head callback emits
 * resource tags, an optional modal setup script and the DpContext setup script. When
 * CloseModalOptions is set before rendering, a close-modal page is rendered instead. Overrides of
 * Initialize must call the base, which is checked right after the call.
 */
using System;
using System.Web;
using System.Reflection;
using System.Web.UI;
using Privobex.Web.Handlers;
using Privobex.Web.ClientResources;
using Privobex.Web.Controls;
using Privobex.Web.PageFree;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Privobex.Web.DP
{
    public abstract class DpPageBase<TDataIn, TDataOut> : DpPageBase, IDpContextHost<TDataIn, TDataOut>
        where TDataIn : class, new()
        where TDataOut : class, new()
    {
        /// <summary>
        /// Set only by the base Initialize; used to detect overrides that skip base.Initialize().
        /// </summary>
        private bool initialized;
        private string overriddenTitle;

        protected DpPageBase()
        {
        }

        public string PostUrl { get; set; }
        public string RedirectUrl { get; set; }
        protected string Title
        {
            // An assigned title wins; otherwise the concrete type's PageTitleAttribute is used;
            // with neither, the title is null.
            get { return this.overriddenTitle ?? this.GetType().GetCustomAttribute<PageTitleAttribute>()?.Title; }
            set { this.overriddenTitle = value; }
        }
        public virtual int? RefreshInterval => null;

        /// <summary>
        /// Evaluated on each access, choosing the modal or non-modal layout from IsModal().
        /// </summary>
        protected virtual FauxMasterPage FauxMasterPage => this.IsModal() ? this.GetModalFauxMasterPage() : this.GetNonModalFauxMasterPage();

        public virtual TDataOut ProcessData(TDataIn data) => this.CreateInitialData();
        public virtual TDataOut CreateInitialData() => SlimActivator.CreateInstance<TDataOut>();

        protected sealed override void ProcessRequest(HttpContext context)
        {
            // The client posts back to the same path and query string, for example
            // "/admin/edit?id=5", so query parameters are available again on POST.
            this.PostUrl = context.Request.Url.PathAndQuery;
            // Assigned before Initialize so overrides and MapDiskPath can use the current context.
            this.Context = context;
            this.Initialize();
            if (!this.initialized)
                throw new InvalidOperationException("DpPageBase was not initialized; when overriding Initialize(), make sure to call base.Initialize()");

            if (string.Equals(context.Request.RequestType, "GET", StringComparison.OrdinalIgnoreCase))
            {
                this.IncludePageClientResources();

                // Buffering lets the catch block discard partial HTML before rethrowing, so the
                // error response does not start with a half-rendered page.
                context.Response.BufferOutput = true;
                context.Response.ContentType = "text/html";
                try
                {
                    this.RenderPage(new HtmlTextWriter(context.Response.Output));
                }
                catch
                {
                    context.Response.Clear();
                    throw;
                }
            }
            else if (string.Equals(context.Request.RequestType, "POST", StringComparison.OrdinalIgnoreCase))
            {
                this.ProcessPostRequest();
                return;
            }
            else
            {
                throw new InvalidOperationException("Invalid request type.");
            }
        }

        /// <summary>
        /// The default content streams the concrete type's embedded .html through the page's
        /// resource manager; the stream is opened only when the content is written.
        /// </summary>
        protected virtual ISimpleControl CreateMainContentControl() => new HtmlStreamWriter(() => new ClientResource(this.GetType().Assembly, this.GetBaseResourcePath() + ".html").GetResource(this.ctlClientResourceManager));
        private void SetControlIds(Element mainContentControl)
        {
            // Declared as null first so the lambda can call itself recursively.
            Action<ControlCollection, bool?, string> setIds = null;
            setIds = (col, policy, parentId) =>
            {
                for (int i = 0; i < col.Count; i++)
                {
                    var ctl = col[i];

                    // A control implementing IMandatoryClientIdPolicyContainer sets the policy
                    // used for it and passed to its children; other controls keep the value
                    // already in effect.
                    policy = (ctl as IMandatoryClientIdPolicyContainer)?.IsIdRequired ?? policy;
                    if (policy == true && String.IsNullOrEmpty(ctl.ID))
                    {
                        if (!String.IsNullOrEmpty(parentId))
                            ctl.ID = parentId + "_";
                        // Only controls without an ID get one. For example, the child at index 2
                        // of a control with ID "dp0" becomes "dp0_dp2", and a top-level control at
                        // index 1 with no parent ID becomes "dp1".
                        ctl.ID += "dp" + i;
                    }

                    setIds(ctl.Controls, policy, ctl.ID);
                }
            };
            // Starts with policy false, so IDs are generated only inside controls that require
            // them.
            setIds(mainContentControl.Controls, false, null);
        }
        protected virtual void Initialize() { this.initialized = true; }

        protected abstract string GetBaseResourcePath();
        protected virtual StylesheetResource GetStylesheetResource() => new StylesheetResource(this.GetBaseResourcePath().ToLower() + ".css");
        protected virtual JavaScriptResource GetJavascriptResource() => new JavaScriptResource(this.GetBaseResourcePath().ToLower() + ".js");
        protected virtual void IncludePageClientResources()
        {
            this.IncludeClientResource(ValdeTorCR.DP);
            var js = this.GetJavascriptResource();
            var css = this.GetStylesheetResource();
            // Modal pages also pull in the modal setup script that the head callback calls.
            if (this.IsModal())
                this.IncludeClientResource(ValdeTorCR.inedojq_initmodal);
            if (js != null) this.IncludeClientResource(js);
            if (css != null) this.IncludeClientResource(css);
        }
        protected virtual void RenderPage(HtmlTextWriter writer)
        {
            // Setting CloseModalOptions, for example during Initialize, replaces the whole page
            // with the close-modal page.
            if (this.CloseModalOptions != null)
            {
                this.RenderCloseWindow(writer, this.CloseModalOptions);
                return;
            }

            var mainContent = this.CreateMainContentControl();
            // Only Element content gets client resources and generated IDs; other ISimpleControl
            // content, such as HtmlStreamWriter, is written as-is.
            var element = mainContent as Element;
            if (element != null)
            {
                element.SetClientResources(this);
                this.SetControlIds(element);
            }

            Action<HtmlTextWriter> body = w =>
                {
                    // The id matches RootElementId in GetDpContextInvocation, so the client
                    // context binds to this wrapper.
                    w.WriteLine("<div id=\"dp-root\">");
                    w.Indent++;
                    mainContent.WriteHtml(w);
                    w.Indent--;
                    w.WriteLine("</div>");
                };
            Action<HtmlTextWriter> head = w =>
                {
                    this.ctlClientResourceManager.WriteHtml(w);

                    if (this.IsModal())
                    {
                        // Size settings come from the concrete type's ModalPageAttribute; without
                        // the attribute each dimension is null.
                        var modalAttrib = this.GetType().GetCustomAttribute<ModalPageAttribute>();
                        w.Write("<script type=\"text/javascript\">");
                        w.Write("$(function(){inedojq_initmodal(");
                        PrivobexLib.Util.JavaScript.WriteJson(w, new
                        {
                            HelpUrl = this.GetHelpUrl().NullIf(string.Empty),
                            MinimumWidth = modalAttrib?.MinimumWidth.NullIf(0),
                            MinimumHeight = modalAttrib?.MinimumHeight.NullIf(0),
                            Width = modalAttrib?.Width.NullIf(0),
                            Height = modalAttrib?.Height.NullIf(0)
                        });
                        w.Write(");});");
                        w.Write("</script>");
                    }

                    // Derived pages add head markup here, before the DpContext script.
                    this.RenderAdditionalHeadContent(w);

                    // Same setup script as DpControlBase.Write, but the invocation targets the
                    // fixed "dp-root" element.
                    writer.Write("<script type=\"text/javascript\">");
                    writer.Write("$(function(){");
                    writer.Write("if (DpContext) (new DpContext(");
                    var serializer = JsonSerializer.CreateDefault();
                    serializer.Serialize(writer, this.GetDpContextInvocation());
                    writer.Write(")).Initialize();");
                    writer.Write("});");
                    writer.Write("</script>");
                };

            // The anonymous object supplies named replacements for the master page.
            // Version.ToString(3) gives Major.Minor.Build, and Build is the third component, so
            // version 6.1.4.1234 renders as "6.1.4 (Build 4)". The year comes from UTC time.
            this.FauxMasterPage.Render(
                writer,
                new
                {
                    PageTitle = this.Title,
                    HeadContent = head,
                    BodyContent = body,
                    ApplicationName = PrivobexLib.ApplicationName,
                    ApplicationVersion = PrivobexLib.ApplicationVersion.ToString(3) + " (Build " + PrivobexLib.ApplicationVersion.Build + ")",
                    CopyrightYear = DateTime.UtcNow.Year,
                    NotificationBar = this.GetNotificationBar(),
                    PageActionLinks = this.GetNavigationBar()
                },
                this.GetAdditionalFauxMasterPageReplacements()
            );
        }
        /// <summary>
        /// Null means the master page gets no replacements beyond the standard ones.
        /// </summary>
        protected virtual object GetAdditionalFauxMasterPageReplacements() => null;
        protected virtual void RenderAdditionalHeadContent(HtmlTextWriter writer)
        {
        }
        /// <summary>
        /// Explicit interface members expose the protected hooks to the ProcessPostRequest
        /// extension.
        /// </summary>
        ISimpleControl IDpContextHost<TDataIn, TDataOut>.CreateMainContentControl() => this.CreateMainContentControl();
        DpContextInvocation IDpContextHost<TDataIn, TDataOut>.GetDpContextInvocation() => this.GetDpContextInvocation();

        protected virtual DpContextInvocation GetDpContextInvocation()
        {
            var model = DpModelInfo.Get(typeof(TDataOut));

            return new DpContextInvocation
            {
                Binder = this.GetType().Name,
                Computeds = model.Computeds,
                Data = this.CreateInitialData(),
                PostUrl = this.PostUrl,
                RefreshInterval = this.RefreshInterval,
                RootElementId = "dp-root",
                Validators = model.Validators
            };
        }

        protected virtual void RenderCloseWindow(HtmlTextWriter writer, CloseModalOptions options)
        {
            this.GetCloseModalFauxMasterPage()
                .Render(
                    writer,
                    new
                    {
                        RedirectParentJson = new LiteralControl(!string.IsNullOrEmpty(options.RedirectParentUrl) ? HttpUtility.JavaScriptStringEncode(options.RedirectParentUrl, true) : "null"),
                        TriggerRefresh = options.TriggerRefresh ? "true" : "false",
                        InvokeMethodArgs = new LiteralControl(PrivobexLib.Util.JavaScript.ToJson(options.CloseModalArgs))
                    }
                );
        }
    }
}

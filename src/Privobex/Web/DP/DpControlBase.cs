/*
 * Renders a DP control as a div. It requests the shared DP client resource and the control's own
 * .js and .css, writes the control's embedded .html as inner content, and then appends a script
 * that creates a client DpContext from GetDpContextInvocation once the document is ready. All
 * resource names come from GetBaseResourcePath. The css and js paths are lowercased, while the
 * html path keeps its case and is loaded from the assembly of the concrete control type. The
 * constructor is internal, so subclasses outside this assembly derive through the generic
 * DpControlBase.
 */
using System;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.UI;
using Privobex.Web.ClientResources;
using Privobex.Web.Controls;
using Privobex.Web.PageFree;
using Newtonsoft.Json;

namespace Privobex.Web.DP
{
    public abstract class DpControlBase : Element
    {
        private ClientResourceManager resourceManager;

        internal DpControlBase(ClientResourceManager resourceManager)
            : base("div")
        {
            if (resourceManager == null)
                throw new ArgumentNullException("resourceManager");

            // Forces an ID on this element, because the client script finds the control's root by
            // its ClientID.
            this.IsIdRequired = true;
            this.resourceManager = resourceManager;
        }

        public string PostUrl { get; set; }
        public string RedirectUrl { get; set; }
        /// <summary>
        /// Null means the client context gets no refresh interval.
        /// </summary>
        public virtual int? RefreshInterval => null;
        public CloseModalOptions CloseModalOptions { get; set; }
        
        protected virtual StylesheetResource GetStylesheetResource() => new StylesheetResource(this.GetBaseResourcePath().ToLower() + ".css");
        protected virtual JavaScriptResource GetJavascriptResource() => new JavaScriptResource(this.GetBaseResourcePath().ToLower() + ".js");
        /// <summary>
        /// Unlike the css and js names, this path is not lowercased, so its case must match the
        /// embedded resource name.
        /// </summary>
        protected virtual Stream GetHtmlStream() => new ClientResource(this.GetType().Assembly, this.GetBaseResourcePath() + ".html").GetResource(this.resourceManager);

        protected override void AddRequiredClientResources(IClientResourceHost host)
        {
            // The shared DP resource is requested unconditionally; the control's js and css are
            // added only when the overridable getters return non-null, so a subclass can return
            // null to omit either.
            host.IncludeClientResource(ValdeTorCR.DP);
            var js = this.GetJavascriptResource();
            var css = this.GetStylesheetResource();
            if (js != null) host.IncludeClientResource(js);
            if (css != null) host.IncludeClientResource(css);
            base.AddRequiredClientResources(host);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(this.ClientID))
                throw new InvalidOperationException("Cannot render a DpControlBase without a ClientId");
            base.AddAttributesToRender(writer);
        }

        protected override void Write(HtmlTextWriter writer, Action<HtmlTextWriter> innerStrategy)
        {
            base.Write(writer, innerStrategy);

            // Written after base.Write, so the element's markup precedes the script; the work is
            // deferred to jQuery's ready callback and skipped when DpContext is not defined.
            writer.Write("<script type=\"text/javascript\">");
            writer.Write("$(function(){");
            writer.Write("if (DpContext) (new DpContext(");
            var serializer = JsonSerializer.CreateDefault();
            // The invocation object is serialized straight into the writer as JSON and becomes the
            // DpContext constructor argument.
            serializer.Serialize(writer, this.GetDpContextInvocation());
            writer.Write(")).Initialize();");
            writer.Write("});");
            writer.Write("</script>");
        }
        protected override void WriteInner(HtmlTextWriter writer, Action<HtmlTextWriter> innerStrategy)
        {
            // Passing the method group delays opening the stream until WriteHtml runs, and
            // HtmlStreamWriter disposes it after copying.
            new HtmlStreamWriter(this.GetHtmlStream).WriteHtml(writer);
        }

        /// <summary>
        /// By default the control itself is the main content.
        /// </summary>
        public virtual ISimpleControl CreateMainContentControl()
        {
            return this;
        }

        /// <summary>
        /// Copies every public property of TSource that can be both read and written.
        /// </summary>
        protected static void CopyProperties<TSource, TTarget>(TSource source, TTarget target)
            where TTarget : TSource
        {
            // Because TTarget derives from or equals TSource, every PropertyInfo of TSource
            // applies to the target; properties declared only on TTarget are left untouched, and
            // values are assigned as-is, so reference-typed properties end up shared.
            foreach (var prop in typeof(TSource).GetProperties())
                if (prop.CanRead && prop.CanWrite)
                    prop.SetValue(target, prop.GetValue(source));
        }

        protected abstract string GetBaseResourcePath();
        public abstract void ProcessRequest(HttpContext context);
        public abstract DpContextInvocation GetDpContextInvocation();
    }
}

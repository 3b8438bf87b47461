/*
 * Binds a typed input model (TDataIn) and output model (TDataOut) to a DP control so the client
 * runtime can post to it and get data back. ProcessRequest accepts only POST requests on the
 * control's own HttpContext. It checks that Initialize reached the base implementation, then hands
 * off to the ProcessPostRequest extension, which deserializes TDataIn and calls ProcessData.
 * GetDpContextInvocation builds the client setup object from reflected TDataOut metadata and fresh
 * initial data, and DpControlBase.Write serializes it into the rendered page.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.UI;
using Privobex.Web.ClientResources;
using Privobex.Web.Controls;
using Privobex.Web.PageFree;
using Newtonsoft.Json;

namespace Privobex.Web.DP
{
    public abstract class DpControlBase<TDataIn, TDataOut> : DpControlBase, IDpContextHost<TDataIn, TDataOut>
        where TDataIn : class, new()
        where TDataOut : class, new()
    {
        /// <summary>
        /// Set only by the base Initialize, so a false value after calling Initialize means an
        /// override skipped base.Initialize().
        /// </summary>
        private bool initialized;
        HttpContext IDpContextHost<TDataIn, TDataOut>.Context { get { return this.Context; } }

        protected DpControlBase(ClientResourceManager resourceManager)
            : base(resourceManager)
        {
        }

        protected override void Initialize() { this.initialized = true; }

        public sealed override void ProcessRequest(HttpContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            // Reference comparison: the control only serves the request whose context it was
            // created under, not a context passed in from elsewhere.
            if (this.Context != context)
                throw new InvalidOperationException("Cannot process a request on a different HTTPContext then the Current.");

            this.Initialize();
            if (!this.initialized)
                throw new InvalidOperationException("DpControlBase was not initialized; when overriding Initialize(), make sure to call base.Initialize()");

            if (string.Equals(context.Request.RequestType, "POST", StringComparison.OrdinalIgnoreCase))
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
        /// The default ignores the posted input and returns fresh initial data; derived controls
        /// override it to act on the posted values.
        /// </summary>
        public virtual TDataOut ProcessData(TDataIn data) => this.CreateInitialData();

        public virtual TDataOut CreateInitialData() => SlimActivator.CreateInstance<TDataOut>();

        public override DpContextInvocation GetDpContextInvocation()
        {
            var model = DpModelInfo.Get(typeof(TDataOut));

            // RootElementId is the ClientID, which AddAttributesToRender refuses to render
            // without, so the client context can locate this control's div.
            return new DpContextInvocation
            {
                Binder = this.GetType().Name,
                Computeds = model.Computeds,
                Data = this.CreateInitialData(),
                PostUrl = this.PostUrl,
                RefreshInterval = this.RefreshInterval,
                RootElementId = this.ClientID,
                Validators = model.Validators
            };
        }
    }
}

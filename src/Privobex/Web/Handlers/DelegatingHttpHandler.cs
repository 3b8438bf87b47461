using System;
using System.Web;
using System.Reflection;
using Privobex.Licensing;

namespace Privobex.Web.Handlers
{
    /// <summary>
    /// Represents an <see cref="IHttpHandler"/> that wraps an <see cref="Action{HttpContext}"/> delegate.
    /// </summary>
    public sealed class DelegatingHttpHandler : IHttpHandler, ILicenseable, IDelegatingHttpHandler
    {
        private bool isReusable;
        /// <summary>
        /// Null means no explicit choice was made, so LicenseRequired falls back to attribute
        /// lookup on the delegate's method.
        /// </summary>
        bool? licenseRequired;

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegatingHttpHandler"/> class.
        /// </summary>
        /// <param name="processRequestDelegate">Process-request action to call.</param>
        /// <param name="isReusable">Value indicating whether the the handler can be reused.</param>
        public DelegatingHttpHandler(Action<HttpContext> processRequestDelegate, bool isReusable)
        {
            if (processRequestDelegate == null)
                throw new ArgumentNullException("processRequestDelegate");

            this.Delegate = processRequestDelegate;
            this.isReusable = isReusable;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DelegatingHttpHandler"/> class.
        /// </summary>
        /// <param name="processRequestDelegate">Process-request action to call.</param>
        /// <param name="isReusable">Value indicating whether the the handler can be reused.</param>
        /// <param name="licenseRequired">Value indicating whether a license is required for unlimited use.</param>
        public DelegatingHttpHandler(Action<HttpContext> processRequestDelegate, bool isReusable, bool licenseRequired)
        {
            if (processRequestDelegate == null)
                throw new ArgumentNullException("processRequestDelegate");

            this.Delegate = processRequestDelegate;
            this.isReusable = isReusable;
            this.licenseRequired = licenseRequired;
        }

        /// <summary>
        /// Gets the process-request action to call.
        /// </summary>
        public Action<HttpContext> Delegate { get; }

        MethodInfo IDelegatingHttpHandler.Method => this.Delegate.Method;

        /// <summary>
        /// Gets a value indicating whether a license is required for unlimited use.
        /// </summary>
        public bool LicenseRequired
        {
            get
            {
                if (this.licenseRequired != null)
                    return this.licenseRequired.Value;

                // With no explicit value, a license is required unless LicenseNotRequiredAttribute
                // is on the delegate's method or on the method's declaring type.
                return
                    this.Delegate.Method.GetCustomAttribute<Privobex.Licensing.LicenseNotRequiredAttribute>() == null
                    && this.Delegate.Method.DeclaringType.GetCustomAttribute<Privobex.Licensing.LicenseNotRequiredAttribute>() == null;
            }
        }
        /// <summary>
        /// Set by the caller at construction. When true, the same instance and delegate serve later
        /// requests, so the delegate must not keep per-request state.
        /// </summary>
        bool IHttpHandler.IsReusable
        {
            get { return this.isReusable; }
        }
        void IHttpHandler.ProcessRequest(HttpContext context)
        {
            this.Delegate(context);
        }
    }
}

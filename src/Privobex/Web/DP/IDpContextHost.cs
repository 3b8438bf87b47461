using System.Linq;
using System.Web;
using Privobex.Web.Controls;
using Privobex.Web.Handlers;
using Privobex.Web.PageFree;

namespace Privobex.Web.DP
{
    /// <summary>
    /// Represents a host object for a DPContext invocation.
    /// </summary>
    /// <typeparam name="TDataIn">The type of data that is sent from the client.</typeparam>
    /// <typeparam name="TDataOut">The type of data that is sent from the server.</typeparam>
    internal interface IDpContextHost<TDataIn, TDataOut> 
        where TDataIn : class, new()
        where TDataOut : class, new()
    {
        /// <summary>
        /// Members without docs are supplied per host; RefreshInterval is nullable, so null is
        /// distinct from any interval.
        /// </summary>
        string PostUrl { get; }
        string RedirectUrl { get; }
        int? RefreshInterval { get; }
        CloseModalOptions CloseModalOptions { get; }
        /// <summary>
        /// TDataIn and TDataOut must be classes with parameterless constructors, so instances can
        /// be created for deserialized input and for output.
        /// </summary>
        TDataOut ProcessData(TDataIn data);
        /// <summary>
        /// Gets the current <see cref="HttpContext"/>.
        /// </summary>
        HttpContext Context { get; }
        /// <summary>
        /// Creates a <see cref="DpContextInvocation"/> that represents the data in this object.
        /// </summary>
        /// <returns>A <see cref="DpContextInvocation"/>.</returns>
        DpContextInvocation GetDpContextInvocation();
        /// <summary>
        /// Creates the main content control.
        /// </summary>
        /// <returns>A control used as the top level child for the page rendering the DP script for this class.</returns>
        ISimpleControl CreateMainContentControl();
    }
}

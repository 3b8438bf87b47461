using System.Web;
using System.Web.UI;
using Privobex.Web.ClientResources;
using Privobex.Web.Controls;

namespace Privobex.Web.PageFree
{
    /// <summary>
    /// Represents an Privobex Page object.
    /// </summary>
    public interface IPrivobexPage : IHttpHandler, IClientResourceHost
    {
        /// <summary>
        /// Gets the ASP.NET HttpContext.
        /// </summary>
        new HttpContext Context { get; }
        /// <summary>
        /// Gets or sets the settings used when closing the modal dialog the page is being rendered on.
        /// </summary>
        CloseModalOptions CloseModalOptions { get; set; }
        /// <summary>
        /// Page-level hooks a host supplies for the help link, the navigation bar and the
        /// notification bar.
        /// </summary>
        string GetHelpUrl();
        ISimpleControl GetNavigationBar();
        ISimpleControl GetNotificationBar();
        ClientResourceManager ClientResourceManager { get; }
    }
    internal interface IPrivobexPageEx : IPrivobexPage
    {
        /// <summary>
        /// Internal extension that gives access to the title and the head and main content
        /// collections.
        /// </summary>
        string Title { get; set; }

        ControlCollection HeadContent { get; }
        ControlCollection MainContent { get; }
    }
}

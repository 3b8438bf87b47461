/*
 * Adds page-level helpers to IPrivobexPage. They load the faux master pages through the page's
 * ClientResourceManager, redirect through HttpResponseExtensions on the page's response, and
 * detect modal pages by ModalPageAttribute and partial renders by a request header. The
 * CloseModalWindow overloads only fill in page.CloseModalOptions, so the overloads combine when
 * called in sequence. PrivobexPageBase.Render checks whether those options are non-null and, if
 * so, renders the close-window page instead of normal output.
 */
using System.ComponentModel;
using System.Web.UI;
using Privobex.Web.ClientResources;
using Privobex.Web.Controls;

namespace Privobex.Web.PageFree
{
    /// <summary>
    /// Provides extension methods for the <see cref="IPrivobexPage"/> interface.
    /// </summary>
    [Undisclosed]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class IPrivobexPageExtensions
    {
        /// <summary>
        /// Each faux master page is resolved as a client resource through the page's own
        /// ClientResourceManager, so the page must have one.
        /// </summary>
        public static FauxMasterPage GetNonModalFauxMasterPage(this IPrivobexPage page)
        {
            return FauxMasterPage.Load(ValdeTorCR.FauxMasterPages.NonModalPage.GetResource(page.ClientResourceManager));
        }
        public static FauxMasterPage GetCloseModalFauxMasterPage(this IPrivobexPage page)
        {
            return FauxMasterPage.Load(ValdeTorCR.FauxMasterPages.CloseModalPage.GetResource(page.ClientResourceManager));
        }
        public static FauxMasterPage GetModalFauxMasterPage(this IPrivobexPage page)
        {
            return FauxMasterPage.Load(ValdeTorCR.FauxMasterPages.ModalPage.GetResource(page.ClientResourceManager));
        }
        public static FauxMasterPage GetPopupWindowFauxMasterPage(this IPrivobexPage page)
        {
            return FauxMasterPage.Load(ValdeTorCR.FauxMasterPages.PopupWindowPage.GetResource(page.ClientResourceManager));
        }

        public static void RedirectAndCompleteRequest(this IPrivobexPage page, string url)
        {
            HttpResponseExtensions.RedirectAndCompleteRequest(page.Context.Response, url);
        }
        public static void RedirectPermanentAndCompleteRequest(this IPrivobexPage page, string url)
        {
            HttpResponseExtensions.RedirectPermanentAndCompleteRequest(page.Context.Response, url);
        }

        /// <summary>
        /// Reads attributes from the page's runtime type, so the result is decided by the class
        /// declaration, not by request state.
        /// </summary>
        public static bool IsModal(this IPrivobexPage page)
        {
            return page.GetType().GetCustomAttribute<ModalPageAttribute>() != null;
        }
        /// <summary>
        /// Any non-empty value counts; PrivobexPageBase passes that same value to PartialRender as
        /// the control ID to render.
        /// </summary>
        public static bool IsPartialRender(this IPrivobexPage page)
        {
            return !string.IsNullOrEmpty(page.Context.Request.Headers["inedojq-partialrender"]);
        }
        /// <summary>
        /// Creates default options with TriggerRefresh true when none exist, and otherwise keeps
        /// whatever earlier calls set.
        /// </summary>
        public static void CloseModalWindow(this IPrivobexPage page)
        {
            if (page.CloseModalOptions == null)
                page.CloseModalOptions = new CloseModalOptions();
        }
        public static void CloseModalWindow(this IPrivobexPage page, bool triggerRefresh)
        {
            if (page.CloseModalOptions == null) page.CloseModalOptions = new CloseModalOptions();
            page.CloseModalOptions.TriggerRefresh = triggerRefresh;
        }
        /// <summary>
        /// Only RedirectParentUrl changes; TriggerRefresh keeps its earlier or default value.
        /// </summary>
        public static void CloseModalWindow(this IPrivobexPage page, string parentUrl)
        {
            if (page.CloseModalOptions == null) page.CloseModalOptions = new CloseModalOptions();
            page.CloseModalOptions.RedirectParentUrl = parentUrl;
        }
        /// <summary>
        /// Forces TriggerRefresh to false and stores the args, which RenderCloseWindow serializes
        /// to JSON for the close-window page.
        /// </summary>
        public static void CloseModalWindowWithArgs(this IPrivobexPage page, object args)
        {
            if (page.CloseModalOptions == null) page.CloseModalOptions = new CloseModalOptions();
            page.CloseModalOptions.TriggerRefresh = false;
            page.CloseModalOptions.CloseModalArgs = args;
        }
        /// <summary>
        /// Writes a script call of the form inedojq_initmodal({...}); the help URL and the four
        /// sizes go through AH.NullIf, and without a ModalPageAttribute all four sizes are null.
        /// </summary>
        public static void WriteInitModal(this IPrivobexPage page, HtmlTextWriter w)
        {
            var config = page.GetType().GetCustomAttribute<ModalPageAttribute>();
            w.Write("inedojq_initmodal(");
            Privobex.PrivobexLib.Util.JavaScript.WriteJson(w, new
            {
                helpUrl = AH.NullIf(page.GetHelpUrl(), string.Empty),
                minw = config != null ? AH.NullIf<int>(config.MinimumWidth, 0) : null,
                minh = config != null ? AH.NullIf<int>(config.MinimumHeight, 0) : null,
                w = config != null ? AH.NullIf<int>(config.Width, 0) : null,
                h = config != null ? AH.NullIf<int>(config.Height, 0) : null
            });
            w.Write(");");
        }
    }
}

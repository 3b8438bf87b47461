namespace Privobex.Web.PageFree
{
    /// <summary>
    /// Options used when closing a modal window.
    /// </summary>
    [Undisclosed]
    public sealed class CloseModalOptions
    {
        /// <summary>
        /// Defaults to true, so closing without further settings refreshes the parent.
        /// </summary>
        public bool TriggerRefresh { get; set; } = true;
        public string RedirectParentUrl { get; set; }
        public object CloseModalArgs { get; set; }
    }
}

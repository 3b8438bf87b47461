namespace Privobex.Web.PageFree
{
    public abstract partial class SimplePageBase
    {
        /// <summary>
        /// Builds the page's content; an override must call the base method.
        /// </summary>
        protected virtual void Initialize()
        {
            this.initialized = true;
        }
    }
}

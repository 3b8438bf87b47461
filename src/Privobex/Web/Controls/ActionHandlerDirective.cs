namespace Privobex.Web.Controls
{
    /// <summary>
    /// Names the URL that an action link posts to.
    /// </summary>
    public sealed class ActionHandlerDirective
    {
        public ActionHandlerDirective(string navigateUrl)
        {
            this.NavigateUrl = navigateUrl;
        }

        public string NavigateUrl { get; }
    }
}

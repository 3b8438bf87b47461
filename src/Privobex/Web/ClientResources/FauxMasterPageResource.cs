using System.Reflection;

namespace Privobex.Web.ClientResources
{
    /// <summary>
    /// A faux master page that defines common page structure.
    /// </summary>
    public sealed class FauxMasterPageResource : ClientResource
    {
        /// <summary>
        /// No dependencies are passed; the page is loaded from the given assembly at the relative
        /// path.
        /// </summary>
        public FauxMasterPageResource(Assembly embeddedIn, string relativePath)
            : base(embeddedIn, relativePath, null)
        {
        }
    }
}

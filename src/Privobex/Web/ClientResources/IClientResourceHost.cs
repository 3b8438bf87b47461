using System.Web.UI;

namespace Privobex.Web.ClientResources
{
    /// <summary>
    /// Represents a class that can include client resources.
    /// </summary>
    public interface IClientResourceHost
    {
        /// <summary>
        /// Includes the specified script.
        /// </summary>
        /// <param name="script">Script to include.</param>
        void IncludeClientResource(IClientResource script);
    }
}

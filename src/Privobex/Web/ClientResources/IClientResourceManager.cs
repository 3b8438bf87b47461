/*
 * Combines including resources and writing them out with resolving resource paths into URLs.
 */
using Privobex.Web.Controls;

namespace Privobex.Web.ClientResources
{
    /// <summary>
    /// Manages client-side resources.
    /// </summary>
    public interface IClientResourceManager : IClientResourceHost, ISimpleControl
    {
        string ResolveResourcePath(string resourcePath);
    }
}

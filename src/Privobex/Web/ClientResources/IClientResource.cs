/*
 * The contract the resource manager relies on: a deduplication key, dependencies it includes
 * first, and HTML rendering.
 */
using System.Collections.Generic;
using System.Web.UI;

namespace Privobex.Web.ClientResources
{
    public interface IClientResource
    {
        string GetKey(IClientResourceManager resourceManager);
        IEnumerable<IClientResource> GetDependencies(IClientResourceManager resourceManager);
        void Render(HtmlTextWriter writer, IClientResourceManager resourceManager);
    }
}

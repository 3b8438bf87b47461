/*
 * Exposes the simple controls a container holds as its children.
 */
using System.Collections.Generic;

namespace Privobex.Web.Controls
{
    public interface ISimpleControlContainer
    {
        IEnumerable<ISimpleControl> GetChildControls();
    }
}

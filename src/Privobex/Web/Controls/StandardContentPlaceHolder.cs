using System.Web.UI;

namespace Privobex.Web.Controls
{
    /// <summary>
    /// A placeholder that renders only its children; a page base fills it and a faux master page
    /// places it.
    /// </summary>
    public sealed class StandardContentPlaceHolder : Control
    {
    }
}

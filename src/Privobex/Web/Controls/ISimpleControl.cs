using System.Web.UI;

namespace Privobex.Web.Controls
{
    /// <summary>
    /// Represents a simple control that can write itself.
    /// </summary>
    public interface ISimpleControl
    {
        /// <summary>
        /// Writes the control's markup to the writer.
        /// </summary>
        void WriteHtml(HtmlTextWriter writer);
    }
}

/*
 * A button element with class "button", bound through KoBind.DP("Post"), followed by any extra
 * attributes and the button text.
 */
using Privobex.Web.Controls;

namespace Privobex.Web.DP
{
    public sealed class DpPostButton : Element
    {
        /// <summary>
        /// Overload for callers without extra attributes; forwards an empty array.
        /// </summary>
        public DpPostButton(string buttonText)
            : this(buttonText, new ElementAttribute[0])
        {
        }
        public DpPostButton(string buttonText, params ElementAttribute[] additionalAttribs)
            : base(
                "button",
                KoBind.DP("Post"),
                new ElementAttribute("class", "button"), 
                additionalAttribs,
                buttonText
            )
        {
        }
    }
}

/*
 * Names a control to re-render and a data string that goes with it. GetSelector turns the control
 * into a CSS id selector for client-side code, and Data falls back to the target's ID when none
 * was set.
 */
using System;
using System.Web.UI;

namespace Privobex.Web.Controls
{
    [Undisclosed]
    public sealed class PartialRenderDirective
    {
        string data;

        public PartialRenderDirective()
        {
        }
        public PartialRenderDirective(Control target)
        {
            if (target == null) throw new ArgumentNullException("target");
            this.Target = target;
        }
        public PartialRenderDirective(Control target, string data)
        {
            if (target == null) throw new ArgumentNullException("target");
            this.Target = target;
            this.data = data;
        }

        /// <summary>
        /// Lets a Control be passed wherever a directive is expected, such as SimpleFilter's
        /// constructor. A null control converts to null instead of throwing.
        /// </summary>
        public static implicit operator PartialRenderDirective(Control target)
        {
            if (target == null)
                return null;
            return new PartialRenderDirective(target);
        }

        public Control Target { get; set; }

        public string Data
        {
            // Example: a target with ID "grid" and no data gives "grid". An explicit empty string
            // is kept, since only null falls back.
            get { return this.data ?? this.Target.ID; }
            set { this.data = value; }
        }

        public string GetSelector()
        {
            if (Target == null) return null;
            // Uses ClientID, the rendered id, so the selector matches the element in the page.
            return "#" + Target.ClientID;
        }
    }

}

/*
 * Renders a div with the class two-column-container around two child elements, Left and Right,
 * which are fixed at construction; the parameterless constructor uses two empty divs. AddedControl
 * throws for any other child, so the container only ever accepts these two.
 */
using System;
using Privobex.Web.Controls;
using Privobex.Web.Controls.SimpleHtml;

namespace Privobex.Otter.WebApplication.Controls
{
    public class TwoColumnContainer : Div
    {
        public TwoColumnContainer()
            : this(new Div(), new Div())
        {
        }
        public TwoColumnContainer(Element left, Element right)
        {
            if (left == null) throw new ArgumentNullException(nameof(left));
            if (right == null) throw new ArgumentNullException(nameof(right));

            // Left and Right must be set before the Controls.Add calls, because each Add runs
            // AddedControl, which compares against them; added first, Left would still be null and
            // the check would throw.
            this.Left = left;
            this.Right = right;

            this.Controls.Add(this.Left);
            this.Controls.Add(this.Right);
        }

        protected override void AddedControl(System.Web.UI.Control control, int index)
        {
            if (control != Left && control != Right)
            {
                throw new InvalidOperationException("only Left and Right controls may be added.");
            }

            base.AddedControl(control, index);
        }

        public Element Left { get; }
        public Element Right { get; }
        protected override void AddAttributesToRender(System.Web.UI.HtmlTextWriter writer)
        {
            this.AddClass("two-column-container");

            base.AddAttributesToRender(writer);
        }
    }
}

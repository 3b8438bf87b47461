/*
 * Renders a select element that accepts only Option children and takes part in posting. Its key is
 * the name attribute, and a posted value becomes SelectedValue. On output, options are grouped by
 * OptGroup, named groups are wrapped in optgroup elements, and each option is written with
 * SelectedValue applied.
 */
using System;
using System.Linq;
using System.Web.UI;

namespace Privobex.Web.Controls.SimpleHtml
{
    public class Select : Element, ISimplePostControl
    {
        public Select() : base("select") { }
        public Select(params object[] content) : base("select", content) { }
        public Select(object content) : base("select", content) { }

        protected override void AddedControl(Control control, int index)
        {
            // This is an exact type match, and Option is sealed, so only Option instances pass;
            // anything else throws.
            if (control.GetType() != typeof(Option))
                throw new InvalidOperationException("Only Option controls may be added to a Select.");

            base.AddedControl(control, index);
        }

        public string SelectedValue { get; set; }

        public bool AllowMultiple
        {
            // Only the literal "true" reads as multiple; setting false removes the attribute.
            get { return this.Attributes["multiple"] == "true"; }
            set
            {
                if (value)
                    this.Attributes["multiple"] = "true";
                else
                    this.Attributes.Remove("multiple");
            }
        }

        public ControlCollectionWrapper<Option> Items
        {
            get { return new ControlCollectionWrapper<Option>(this); }
        }

        string ISimplePostControl.Key
        {
            get { return this.Attributes["name"]; }
            set { this.Attributes["name"] = value; }
        }

        protected override void WriteInner(HtmlTextWriter writer, Action<HtmlTextWriter> innerStrategy)
        {
            // GroupBy keeps the order in which groups first appear, so options of one group are
            // written together even if they were added apart. Example: A(g1), B(none), C(g1)
            // writes optgroup g1 with A and C, then B without a wrapper.
            foreach (var group in this.Controls.Cast<Option>().GroupBy(o => o.OptGroup))
            {
                if (!string.IsNullOrEmpty(group.Key))
                {
                    writer.AddAttribute("label", group.Key);
                    writer.RenderBeginTag("optgroup");
                    writer.Indent++;
                }

                foreach (var o in group)
                    o.WriteHtml(writer, this.SelectedValue);

                if (!string.IsNullOrEmpty(group.Key))
                {
                    writer.Indent--;
                    writer.RenderEndTag();
                }
            }
        }
        void ISimplePostControl.SetValue(string value)
        {
            this.SelectedValue = value;
        }
        void ISimplePostControl.ProcessValidPost()
        {
        }
    }
}

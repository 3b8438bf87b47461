/*
 * Renders an option element whose value and selected state are stored as attributes. OptGroup is
 * plain state, read by the owning Select to group options.
 */
using System.Web.UI;

namespace Privobex.Web.Controls.SimpleHtml
{
    public sealed class Option : Element
    {
        public Option() : base("option") { }
        public Option(string text) : base("option")
        {
            this.InnerText = text;
        }
        public Option(string text, string value) : base("option")
        {
            this.InnerText = text;
            this.Value = value;
        }
        public Option(string text, string value, bool selected) : base("option")
        {
            this.InnerText = text;
            this.Value = value;
            this.Selected = selected;
        }

        public string Value
        {
            get { return this.Attributes["value"]; }
            set { this.Attributes["value"] = value; }
        }
        public string OptGroup { get; set; }
        public bool Selected
        {
            // Only the exact string "selected" counts as selected; a false value removes the
            // attribute instead of writing it empty.
            get { return this.Attributes["selected"] == "selected"; }
            set
            {
                if (value)
                    this.Attributes["selected"] = "selected";
                else
                    this.Attributes.Remove("selected");
            }
        }

        /// <summary>
        /// Temporarily sets Selected to match the select's chosen value, writes the option, then
        /// restores the stored state. Example: with value "b", a selectedValue of "b" renders it
        /// selected, "c" renders it unselected, and null keeps its own setting.
        /// </summary>
        internal void WriteHtml(HtmlTextWriter writer, string selectedValue)
        {
            var selected = this.Selected;
            if (selectedValue != null)
                this.Selected = this.Value == selectedValue;
            this.WriteHtml(writer);
            this.Selected = selected;
        }
    }
}

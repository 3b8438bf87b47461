/*
 * Turns a multi-line text box into a client-side code editor: the control renders a textarea
 * followed by an inline script that calls the inedojq_codeeditor plugin on it. The editor options
 * are ReadOnly, ShowLineNumbers, HighlightActiveLine and Mode, serialized to JSON when the control
 * renders, so they must be set before rendering. For an editable box, line numbers and active-line
 * highlighting default to on. For a read-only box they default to off, unless they are set
 * explicitly.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using static Privobex.PrivobexLib.Util;

namespace Privobex.Web.Controls
{
    public class CodeTextBox : ValidatingTextBox
    {
        /// <summary>
        /// Storage for the overriding ReadOnly property, which reads and writes only this field
        /// rather than the base class's value.
        /// </summary>
        private bool readOnly;

        /// <summary>
        /// Null means the caller never set a value, and the getters then derive one from ReadOnly.
        /// </summary>
        private bool? showLineNumbers;
        private bool? highlightActiveLine;

        public CodeTextBox() : base()
        {
            // Assigns through base because the override below ignores assignments and always
            // reports MultiLine.
            base.TextMode = TextBoxMode.MultiLine;
        }

        public bool ShowLineNumbers
        {
            // Example: nothing assigned and ReadOnly true gives false, and assigning true
            // overrides that.
            get { return (showLineNumbers ?? !this.ReadOnly); }
            set { showLineNumbers = value; }
        }

        public String Mode
        {
            get;
            set;
        }

        public override bool ReadOnly
        {
            get { return readOnly; }
            set { this.readOnly = value; }
        }

        public bool HighlightActiveLine
        {
            get { return (highlightActiveLine ?? !this.ReadOnly); }
            set { highlightActiveLine = value; }
        }

        public override TextBoxMode TextMode
        {
            get { return TextBoxMode.MultiLine; }
            // Any mode other than MultiLine is rejected because the control always renders a
            // textarea. Assigning MultiLine is accepted and has no effect.
            set { if (value != TextBoxMode.MultiLine) throw new NotSupportedException(); }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Textarea; }
        }

        /// <summary>
        /// Both render paths append the script, so the editor is set up whichever path the page
        /// uses.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            AfterWrite(writer);
        }

        protected override void WriteHtml(HtmlTextWriter writer)
        {
            base.WriteHtml(writer);
            AfterWrite(writer);
        }

        /// <summary>
        /// Writes a jQuery ready handler that finds the element by ClientID and passes the options
        /// object to the plugin. The doubled braces in the format string come out as single braces,
        /// and the closing ")});" ends both the plugin call and the $(function(){ wrapper.
        /// </summary>
        private void AfterWrite(HtmlTextWriter writer)
        {
            writer.Write("<script type=\"text/javascript\">");
            writer.Write("$(function(){{$('#{0}').inedojq_codeeditor(", this.ClientID);

            JavaScript.WriteJson(writer,
                new
                {
                    @readonly = this.ReadOnly,
                    showLineNumbers = this.ShowLineNumbers,
                    highlightActiveLine = this.HighlightActiveLine,
                    mode = this.Mode
                }
            );

            writer.Write(")});");

            writer.Write("</script>");
        }
    }
}

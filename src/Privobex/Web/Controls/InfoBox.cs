/*
 * A div styled as a message box. Its classes are info-box plus the lower-cased BoxType name, added
 * when the box is written, and static factories build one with a preset BoxType and the given
 * content.
 */
using System;
using System.Web.UI;
using Privobex.Web.Controls.SimpleHtml;


namespace Privobex.Web.Controls
{
    public class InfoBox : Div
    {
        public static InfoBox Warning(params object[] content)
        {
            return new InfoBox(content) { BoxType = InfoBoxType.Warning };
        }

        public static InfoBox Error(params object[] content)
        {
            return new InfoBox(content) { BoxType = InfoBoxType.Error };
        }

        public static InfoBox Success(params object[] content)
        {
            return new InfoBox(content) { BoxType = InfoBoxType.Success };
        }

        public static InfoBox Info(params object[] content)
        {
            return new InfoBox(content) { BoxType = InfoBoxType.Info };
        }

        public static InfoBox None(params object[] content)
        {
            return new InfoBox(content) { BoxType = InfoBoxType.None };
        }

        public InfoBox()
            : base()
        {
        }

        public InfoBox(params object[] content)
            : base(content)
        {
        }

        public InfoBox(object content)
            : base(content)
        {
        }

        public InfoBoxType BoxType { get; set; }

        protected override void Write(HtmlTextWriter writer, Action<HtmlTextWriter> innerStrategy)
        {
            // Both classes are passed as one space-separated string, so InfoBoxType.Error gives
            // "info-box error". Unlike InfoBlock, there is no solid option.
            this.AddClass("info-box " + this.BoxType.ToString().ToLower());

            base.Write(writer, innerStrategy);
        }
    }
}

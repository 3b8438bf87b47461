/*
 * A span styled as a status label through CSS classes: info-block, the lower-cased BlockType name,
 * and solid unless Solid is turned off. Each static factory creates one with a preset BlockType
 * and passes its arguments on as content. The classes are added only when the element is written,
 * so BlockType and Solid can change freely until then.
 */
using System;
using System.Web.UI;
using Privobex.Web.Controls.SimpleHtml;

namespace Privobex.Web.Controls
{
    public class InfoBlock : Span
    {
        public static InfoBlock Warning(params object[] content)
        {
            return new InfoBlock(content) { BlockType = InfoBlockType.Warning };
        }

        public static InfoBlock Error(params object[] content)
        {
            return new InfoBlock(content) { BlockType = InfoBlockType.Error };
        }

        public static InfoBlock Success(params object[] content)
        {
            return new InfoBlock(content) { BlockType = InfoBlockType.Success };
        }

        public static InfoBlock Info(params object[] content)
        {
            return new InfoBlock(content) { BlockType = InfoBlockType.Info };
        }

        public static InfoBlock Drifted(params object[] content)
        {
            return new InfoBlock(content) { BlockType = InfoBlockType.Drifted };
        }

        public static InfoBlock Pending(params object[] content)
        {
            return new InfoBlock(content) { BlockType = InfoBlockType.Pending };
        }

        public static InfoBlock Unknown(params object[] content)
        {
            return new InfoBlock(content) { BlockType = InfoBlockType.Unknown };
        }

        public static InfoBlock Executing(params object[] content)
        {
            return new InfoBlock(content) { BlockType = InfoBlockType.Executing };
        }

        public static InfoBlock None(params object[] content)
        {
            return new InfoBlock(content) { BlockType = InfoBlockType.None };
        }

        /// <summary>
        /// Defaults to true, so the solid class is added unless a caller sets this to false.
        /// </summary>
        public bool Solid { get; set; } = true;

        public InfoBlock()
            : base()
        {
        }

        public InfoBlock(params object[] content)
            : base(content)
        {
        }

        public InfoBlock(object content)
            : base(content)
        {
        }

        public InfoBlockType BlockType { get; set; }

        /// <summary>
        /// Example: InfoBlockType.Executing gives "executing". Subclasses can override this to
        /// change the second class.
        /// </summary>
        protected virtual string GetBlockName()
        {
            return this.BlockType.ToString().ToLower();
        }

        /// <summary>
        /// Classes are added before delegating to base.Write, which writes the element itself.
        /// </summary>
        protected override void Write(HtmlTextWriter writer, Action<HtmlTextWriter> innerStrategy)
        {
            this.AddClass("info-block");
            this.AddClass(this.GetBlockName());

            if (this.Solid)
                this.AddClass("solid");

            base.Write(writer, innerStrategy);
        }
    }
}

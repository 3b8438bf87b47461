using System;

namespace Privobex.Web.PageFree
{
    /// <summary>
    /// Marks a page as shown in a modal dialog, with the dialog's sizes (0 = unset).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ModalPageAttribute : Attribute
    {
        public int MinimumWidth { get; set; }
        public int MinimumHeight { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}

using System;

namespace Privobex.Web.PageFree
{
    /// <summary>
    /// Defines the default title of a SimplePageBase derivative.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class PageTitleAttribute : Attribute
    {
        public PageTitleAttribute(string title)
        {
            this.Title = title;
        }
        public string Title { get; }
    }
}

/*
 * Names one alternate URL for a page class, possibly several per class, not inherited by
 * subclasses. The protected constructor sets CopyQueryString to true, and the public one chains to
 * it.
 */
using System;

namespace Privobex.Web.PageFree
{
    /// <summary>
    /// Specifies an alternate URL for a page.
    /// </summary>
    [Undisclosed]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class AlternateUrlAttribute : Attribute
    {
        private string alternateUrl;

        public AlternateUrlAttribute(string alternateUrl)
            : this()
        {
            this.alternateUrl = alternateUrl;
        }
        protected AlternateUrlAttribute()
        {
            this.CopyQueryString = true;
        }

        /// <summary>
        /// Virtual, so a subclass built with the protected constructor can supply the URL itself.
        /// </summary>
        public virtual string AlternateUrl => this.alternateUrl;
        public RedirectType RedirectType { get; set; }
        public bool CopyQueryString { get; set; }
    }
}

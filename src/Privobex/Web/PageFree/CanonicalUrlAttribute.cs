/*
 * Names the single canonical URL of a page class; the attribute is not inherited by subclasses.
 */
using System;

namespace Privobex.Web.PageFree
{
    /// <summary>
    /// Specifies the canonical URL of a page.
    /// </summary>
    [Undisclosed]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class CanonicalUrlAttribute : Attribute
    {
        private string canonicalUrl;

        public CanonicalUrlAttribute(string canonicalUrl)
        {
            this.canonicalUrl = canonicalUrl;
        }
        protected CanonicalUrlAttribute()
        {
        }

        /// <summary>
        /// Virtual, so a subclass using the protected constructor can compute the URL.
        /// </summary>
        public virtual string CanonicalUrl => this.canonicalUrl;
    }
}

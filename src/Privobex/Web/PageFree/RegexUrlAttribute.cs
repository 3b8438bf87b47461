/*
 * Describes a URL pattern as a root prefix plus a regex, which FullExpression joins into a pattern
 * anchored at both ends; PageFreeHandler validates and compiles that pattern.
 */
using System;

namespace Privobex.Web.PageFree
{
    /// <summary>
    /// Defines a range of URLs that will reference a SimplePageBase derivative.
    /// </summary>
    [Undisclosed]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class RegexUrlAttribute : Attribute
    {
        public RegexUrlAttribute(string rootUrl, string matchExpression)
        {
            this.RootUrl = rootUrl;
            this.MatchExpression = matchExpression;
        }
        public RegexUrlAttribute(string matchExpression)
            : this(string.Empty, matchExpression)
        {
        }
        protected RegexUrlAttribute()
        {
        }

        public string RootUrl { get; protected set; }
        public string MatchExpression { get; protected set; }
        public virtual string FullExpression
        {
            get
            {
                string matchExpr = this.MatchExpression;

                // Example: RootUrl "/users/" with MatchExpression "\d+" gives "^/users/\d+$"; an
                // expression already ending in "$" is left unchanged. RootUrl is not escaped, so
                // any regex characters in it keep their regex meaning.
                if (!matchExpr.EndsWith("$"))
                    matchExpr = matchExpr + "$";

                return "^" + this.RootUrl + matchExpr;
            }
        }
    }
}

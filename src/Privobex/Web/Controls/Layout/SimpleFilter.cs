/*
 * Links query-string parameter names to elements and writes a script calling the
 * inedojq_simplefilter client function. The script is given the elements' client ids plus a
 * selector and data taken from a PartialRenderDirective's target. The constructor and Add mark the
 * target and each element as needing an id, so their ClientIDs are available when Write serializes
 * them. Nothing is written when no parameter was added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privobex.Web.ClientResources;
using static Privobex.PrivobexLib.Util;
using System.Web.UI;

namespace Privobex.Web.Controls.Layout
{
    public sealed class SimpleFilter : Element, IEnumerable<KeyValuePair<string, Element>>
    {
        private PartialRenderDirective directive;
        private Dictionary<string, Element> items = new Dictionary<string, Element>();

        public SimpleFilter(PartialRenderDirective directive)
            : base("script")
        {
            // A target that is not an Element is kept but not marked as needing an id.
            if (directive == null)
                throw new ArgumentNullException("directive");

            this.directive = directive;
            if (this.directive.Target is Element)
                ((Element)this.directive.Target).IsIdRequired = true;
        }

        public void Add(string queryStringParamName, Element element)
        {
            // Each parameter name maps to one element only, and a duplicate throws instead of
            // replacing the earlier one.
            if (this.items.ContainsKey(queryStringParamName))
                throw new InvalidOperationException(string.Format("Query string param \"{0}\" is already associated with an element.", queryStringParamName));

            element.IsIdRequired = true;
            this.items.Add(queryStringParamName, element);
        }

        protected override void AddRequiredClientResources(IClientResourceHost host)
        {
            // Registers the client resources that the generated script calls into.
            host.IncludeClientResource(ValdeTorCR.DP);
            host.IncludeClientResource(ValdeTorCR.inedojq_simplefilter);

            base.AddRequiredClientResources(host);
        }

        /// <summary>
        /// Overrides Write without calling base, so only this script appears, despite the element
        /// being constructed with tag script.
        /// </summary>
        protected override void Write(HtmlTextWriter writer, Action<HtmlTextWriter> innerStrategy)
        {
            if (!this.items.Any())
                return;

            writer.Write(@"<script type=""text/javascript"">$(function(){");
            writer.Write("inedojq_simplefilter(");
            // Example: Add("q", box) with box.ClientID "ctl_q" gives items {"q":"ctl_q"}.
            // countTotal is always false, and target carries "#" plus the target's ClientID along
            // with the directive's Data.
            JavaScript.WriteJson(writer,
                new
                {
                    items = this.items.ToDictionary(k => k.Key, k => k.Value.ClientID),
                    countTotal = false,
                    target = new
                    {
                        selector = this.directive.GetSelector(),
                        data = this.directive.Data
                    }
                }
            );
            writer.Write(");");
            writer.WriteLine("});</script>");
        }

        /// <summary>
        /// Enumerating the name-to-element pairs, together with Add, allows collection-initializer
        /// syntax.
        /// </summary>
        IEnumerator<KeyValuePair<string, Element>> IEnumerable<KeyValuePair<string, Element>>.GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.items.GetEnumerator();
        }
    }
}

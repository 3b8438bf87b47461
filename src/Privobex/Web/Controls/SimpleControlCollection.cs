/*
 * Groups content as an Element that writes only its children and no tag of its own. It answers
 * false for client id policy, so descendants that set no policy of their own are not forced to get
 * an id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace Privobex.Web.Controls
{
    public sealed class SimpleControlCollection : Element, ISimpleControlContainer, IMandatoryClientIdPolicyContainer
    {
        public SimpleControlCollection() : base("uninclused") { }
        public SimpleControlCollection(params object[] content) : base("uninclused", content) { }
        public SimpleControlCollection(object content) : base("uninclused", content) { }

        bool? IMandatoryClientIdPolicyContainer.IsIdRequired => false;

        IEnumerable<ISimpleControl> ISimpleControlContainer.GetChildControls()
        {
            // Cast, unlike Element's OfType, throws if a child is not an ISimpleControl.
            return this.Controls.Cast<ISimpleControl>();
        }

        protected override void Write(HtmlTextWriter writer, Action<HtmlTextWriter> innerStrategy)
        {
            // With a page, the framework's child rendering is used; without one, each child is
            // written by hand, with an HTML comment naming any type that is neither a simple
            // control nor a LiteralControl.
            if (this.Page != null)
                base.RenderChildren(writer);
            else
            {
                foreach(object child in this.Controls)
                {
                    var simple = child as ISimpleControl;
                    if(simple != null)
                        simple.WriteHtml(writer);
                    else
                    {
                        var lit = child as LiteralControl;
                        if(lit != null)
                            writer.Write(lit.Text);
                        else
                            writer.Write(string.Format("<!-- uninclused: {0} -->", child.GetType().FullName));
                    }
                }
            }
        }
    }
}

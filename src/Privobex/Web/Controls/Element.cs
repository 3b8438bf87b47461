using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;

namespace Privobex.Web.Controls
{
    /// <summary>
    /// The basis of all simple HTML elements. Supports attributes as children and
    /// such.
    /// </summary>
    public class Element : Control, IAttributeAccessor, IMandatoryClientIdPolicyContainer, ISimpleControl, ISimpleControlContainer
    {
        private const string eventsUnsupported = "Events cannot be used on Elements";

        /// <summary>
        /// Turns an argument into child controls. Attributes are applied to attributeSource and
        /// produce no control, plain strings and other objects become encoded literals, and
        /// collections are flattened recursively. A null item inside a collection throws.
        /// </summary>
        protected static IEnumerable<Control> GetControlsFromArgument(object arg, IAttributeAccessor attributeSource)
        {
            if(arg == null)
                throw new ArgumentNullException();

            var attribute = arg as ElementAttribute; // attributes are special objects that become attributes of their parent
                                                     // when it's rendered
            if(attribute != null)
            {
                if(attributeSource != null)
                    attribute.SetOnAccessor(attributeSource);
            }
            else
            {
                var control = arg as Control;
                if(control != null)
                    yield return control;
                else
                {
                    // Types that only implement ISimpleControl are wrapped so they can sit in the
                    // Controls tree.
                    var simpleControl = arg as ISimpleControl;
                    if(simpleControl != null)
	                    yield return new RenderDelegator(simpleControl.WriteHtml);
	                else
                    {
                        var s = arg as string;
                        if (s != null)
                            yield return new LiteralHtml(s, true);
                        else
                        {
                            var enumerable = arg as System.Collections.IEnumerable;
                            if (enumerable != null)
                            {
                                foreach (object o in enumerable)
                                {
                                    foreach (Control c in Element.GetControlsFromArgument(o, attributeSource))
                                        yield return c;
                                }
                            }
                            else
                            {
                                // turn it into a string
                                yield return new LiteralHtml(arg.ToString(), true);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Collection of attributes that will be added to the rendered HTML.
        /// </summary>
        public NameValueCollection Attributes { get; } = new NameValueCollection();

        public Element(string elementType)
        {
            if (string.IsNullOrEmpty(elementType))
                throw new ArgumentNullException("elementType");

            this.ElementType = elementType;
            // Defaults run after ElementType is set, so they can read it; content added by the
            // other constructors comes after and overrides them.
            ControlDefaulter.InitializeControl(this);
        }
        public Element(string elementType, object content)
            : this(elementType)
        {
            if(content != null)
            {
                foreach (Control c in GetControlsFromArgument(content, this))
                    Controls.Add(c);
            }
        }
        /// <summary>
        /// A single array argument binds here and is flattened as a collection.
        /// </summary>
        public Element(string elementType, params object[] content)
            : this(elementType)
        {
            if(content != null)
            {
                foreach (Control c in GetControlsFromArgument(content, this))
                    Controls.Add(c);
            }
        }

        #region Public Properties

        /// <summary>
        /// Tag name of the rendered element.
        /// </summary>
        public string ElementType { get; }

        /// <summary>
        /// If not set nothing is actually speficied. This is not your
        /// standard UI.Controls.IMandatoryClientIdPolicyContainer since
        /// it's more so tied to the rule being used... if a rule is being
        /// used that can't have an id at all.
        /// </summary>
        public bool? IsIdRequired { get; set; }
        /// <summary>
        /// Simple access to the 'class' attribute.
        /// </summary>
        public string Class
        {
            get { return this.Attributes["class"]; }
            set { this.Attributes["class"] = value; }
        }
        /// <summary>
        /// Simple access to the 'style' attribute.
        /// </summary>
        public string Style
        {
            get { return this.Attributes["style"]; }
            set { this.Attributes["style"] = value; }
        }
        /// <summary>
        /// Simple access to the inner text of this Element. Reading
        /// the value will return a separated HTML from any other tags
        /// rendered. Settings value will clear controls and then set
        /// a literal.
        /// </summary>
        public string InnerText 
        {
            get
            {
                // Gives decoded text: encoded literals keep their raw text, unencoded ones are
                // HTML-decoded, and non-literal children are skipped.
                if (this.HasControls())
                {
                    if (this.Controls.Count == 1)
                    {
                        LiteralHtml lit = this.Controls[0] as LiteralHtml;
                        if (lit != null)
                        {
                            if (lit.WriteEncoded)
                                return lit.Text;
                            else
                                return HttpUtility.HtmlDecode(lit.Text);
                            
                        }
                    }

                    var sb = new StringBuilder();

                    foreach (var c in this.Controls)
                    {
                        var lit = c as LiteralHtml;
						if (lit != null)
						{
							if (lit.WriteEncoded)
								sb.Append(lit.Text);
							else
								sb.Append(HttpUtility.HtmlDecode(lit.Text));
						}
                    }

                    return sb.ToString();
                }
                else
                    return string.Empty;
            }
            set
            {
                this.Controls.Clear();
                this.Controls.Add(new LiteralHtml(value ?? string.Empty) {WriteEncoded = true});
            }
        }
        public string InnerHtml
        {
            get
            {
                if (this.HasControls())
                {
                    if (this.Controls.Count == 1)
                    {
                        LiteralHtml lit = this.Controls[0] as LiteralHtml;
                        if (lit != null)
                        {
                            if (lit.WriteEncoded)
                                return HttpUtility.HtmlEncode(lit.Text);
                            return lit.Text;
                        }
                    }

                    // Several or non-literal children are rendered through WriteInnerHtml, giving
                    // markup rather than text.
                    using (var inner = new StringWriter())
                    {
                        using (var htmlWriter = new HtmlTextWriter(inner))
                        {
                            this.WriteInnerHtml(htmlWriter);

                            return inner.ToString();
                        }
                    }
                }
                else
                    return string.Empty;
            }
            set
            {
                this.Controls.Clear();
                this.Controls.Add(new LiteralHtml(value ?? string.Empty));
            }
        }
        #endregion
        #region Methods

        #region Protected

        /// <summary>
        /// Checks for an Element where IsClientIdRequested has been set, if one
        /// is found that is returned, if none is found then true is returned.
        /// </summary>
        /// <returns>Returns true if it's required, false if it's not.</returns>
        protected bool IsClientIdRequired()
        {
            // Walks upward from this element; the first container that gives a non-null answer
            // decides, and with none the result is true.
            const bool defaultRequired = true;

            for (Control parent = this; parent != null; parent = parent.Parent)
            {
                var container = parent as IMandatoryClientIdPolicyContainer;
                bool? required = container?.IsIdRequired;
                if (required != null)
                    return required.Value;
            }

            return defaultRequired;
        }

        #endregion

        string IAttributeAccessor.GetAttribute(string key)
        {
            return this.Attributes[key];
        }
        void IAttributeAccessor.SetAttribute(string key, string value)
        {
            this.Attributes[key] = value;
        }

        /// <summary>
        /// Adds specified class to the <see cref="P:Privobex.Web.Controls.Element.Class"/> property.
        /// </summary>
        /// <param name="className">Class to add.</param>
        public void AddClass(string className)
        {
            this.AddClass(className, false);
        }

        /// <summary>
        /// Adds specified class to the <see cref="P:Privobex.Web.Controls.Element.Class"/> property.
        /// </summary>
        /// <param name="className">Class to add.</param>
        /// <param name="addFirst">Whether or not to add it as the first class, i.e. to the
        /// front of the current colleciton.</param>
        public void AddClass(string className, bool addFirst)
        {
            string strBuilderClass = this.Class;
            
            if(string.IsNullOrEmpty(strBuilderClass))
                this.Class = className;
            else if(addFirst)
                this.Class = className + " " + strBuilderClass;
            else
                this.Class = strBuilderClass + " " + className;
        }

        /// <summary>
        /// This will go down the control tree setting the clientResources variable in all controls.
        /// </summary>
        /// <param name="host">Host of client resources.</param>
        public void SetClientResources(Privobex.Web.ClientResources.IClientResourceHost host)
        {
            // Declared before assignment so the lambda can call itself recursively.
            Action<Control> setClientResources = null;
            setClientResources = (Control control) =>
            {
                (control as Element)?.AddRequiredClientResources(host);

                foreach (Control child in control.Controls)
                    setClientResources(child);
            };
            setClientResources(this);
        }

        public void WriteHtml(HtmlTextWriter writer)
        {
            this.Write(writer, this.WriteInnerHtml);
        }
        public override string ToString()
        {
            if (!this.Visible)
                return string.Empty;

            using (var stringWriter = new StringWriter())
            {
                using (var htmlWriter = new HtmlTextWriter(stringWriter))
                {
                    this.WriteHtml(htmlWriter);

                    return stringWriter.ToString();
                }
            }
        }

		protected virtual void AddRequiredClientResources(Privobex.Web.ClientResources.IClientResourceHost host)
        {
        }

        /// <summary>
        /// Hook run from CreateChildControls for subclasses to build their children.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        // disabled inherited events
        [Obsolete(eventsUnsupported,true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new event EventHandler DataBinding
        {
            // Handlers are silently discarded; the Obsolete error blocks compile-time use.
            add { }
            remove { }
        }
        [Obsolete(eventsUnsupported,true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new event EventHandler Disposed
        {
            add { }
            remove { }
        }
        [Obsolete(eventsUnsupported,true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new event EventHandler Init
        {
            add { }
            remove { }
        }
        [Obsolete(eventsUnsupported,true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new event EventHandler Load
        {
            add { }
            remove { }
        }
        [Obsolete(eventsUnsupported,true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new event EventHandler PreRender
        {
            add { }
            remove { }
        }
        [Obsolete(eventsUnsupported,true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new event EventHandler Unload
        {
            add { }
            remove { }
        }
        [Obsolete(eventsUnsupported,true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override void CreateChildControls()
        {
            this.Initialize();
        }
        [Obsolete(eventsUnsupported,true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }
        [Obsolete(eventsUnsupported,true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
        [Obsolete(eventsUnsupported,true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
		protected sealed override void OnPreRender(EventArgs e)
        {
            // we wan't the id if it's required, or it's the only way we can depend on which input needs
            // to be focused.
            if (this.IsClientIdRequired())
                this.EnsureID();

            var host = Page as Privobex.Web.ClientResources.IClientResourceHost;
            if (host != null)
                this.AddRequiredClientResources(host);

            base.OnPreRender(e);
        }
        /// <summary>
        /// Override this to add attributes to the rendered control.
        /// </summary>
        /// <param name="writer">Writer the control is being rendered to.</param>
        protected virtual void AddAttributesToRender(HtmlTextWriter writer)
        {
			// An explicit ID is always written; a generated ClientID only when an ancestor policy
			// requires ids.
			if (!string.IsNullOrEmpty(this.ID) || (!string.IsNullOrEmpty(this.ClientID) && this.IsClientIdRequired()))
				writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ClientID);

			// some IAttributeAccessor derived classes will not throw a key exception and just
			// return null, but we don' allow null values
	        foreach (string key in this.Attributes.AllKeys)
	        {
		        string value = this.Attributes[key];
				if (value != null)
					writer.AddAttribute(key, value);	        
	        }
        }
        /// <summary>
        /// Override this to provide control specific rendering not intended for content manager consumption.
        /// </summary>
        /// <param name="writer">Writer to render control to.</param>
        protected virtual void Write(HtmlTextWriter writer, Action<HtmlTextWriter> innerStrategy)
        {
            if (!this.Visible)
                return;

            this.AddAttributesToRender(writer);

            writer.RenderBeginTag(this.ElementType);
            this.WriteInner(writer, innerStrategy);
            writer.RenderEndTag();
        }
        protected virtual void WriteInner(HtmlTextWriter writer, Action<HtmlTextWriter> innerStrategy)
        {
            innerStrategy(writer);
        }

		#region Rendering

		protected sealed override void Render(HtmlTextWriter writer)
		{
            // Page rendering uses the standard child rendering, while WriteHtml uses
            // WriteInnerHtml; the two paths treat unknown children differently.
            this.Write(writer, base.RenderChildren);
		}
        protected sealed override void RenderChildren(HtmlTextWriter writer)
        {
            base.RenderChildren(writer);
        }
        protected void WriteInnerHtml(HtmlTextWriter writer)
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
        #endregion
        #endregion

        #region ISimpleControlContainer Members

        IEnumerable<ISimpleControl> ISimpleControlContainer.GetChildControls()
        {
            // Children that are not ISimpleControl are left out.
            return this.Controls.OfType<ISimpleControl>();
        }

        #endregion
    }

    /// <summary>
    /// Simple way of creating attributes and to invoke their set method.
    /// </summary>
    public class ElementAttribute
    {
        public ElementAttribute(string name, object value)
        {
            if(string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            this.Name = name;
            this.Value = value;
        }
        public string Name { get; }
        public object Value { get; }
        protected internal virtual void SetOnAccessor(IAttributeAccessor attributeSource)
        {
            // A null value becomes an empty attribute rather than removing it.
            attributeSource.SetAttribute(this.Name, this.Value?.ToString() ?? string.Empty);
        }
        public override string ToString()
        {
            return string.Format("{0}=\"{1}\"", this.Name, HttpUtility.HtmlAttributeEncode((this.Value ?? string.Empty).ToString()));
        }
    }
}

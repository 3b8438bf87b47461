using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using static Privobex.PrivobexLib.Util;

namespace Privobex.Web.Controls.ButtonLinks
{
    /// <summary>
    /// A button-styled link that will post back to the server's <see cref="Click"/> event when clicked.
    /// </summary>
    public class PostBackButtonLink : ButtonLink, IPostBackEventHandler, ISimplePostControl
    {
        /// <summary>
        /// Set by the simple-post path when the posted value is "click", and consumed in
        /// ProcessValidPost.
        /// </summary>
        bool clicked;
        public PostBackButtonLink() { }

        /// <summary>
        /// Initializes a new instance of <see cref="PostBackButtonLink"/>.
        /// </summary>
        /// <param name="text">The button text.</param>
        /// <param name="click">The click event handler.</param>
        public PostBackButtonLink(string text, EventHandler click)
        {
            this.InnerText = text;
            this.Click += click;
        }

        /// <summary>
        /// Occurs when the button is clicked.
        /// </summary>
        public event EventHandler Click;
        /// <summary>
        /// Occurs when a command is received.
        /// </summary>
        public event EventHandler<CommandEventArgs> Command;

        /// <summary>
        /// Gets or sets a value indicating whether to perform validation when this button is clicked.
        /// </summary>
        public bool CausesValidation { get; set; } = true;

        public string CommandName { get; set; }
        public string CommandArgument { get; set; }
        /// <summary>
        ///Gets or sets the target URL.
        /// </summary>
        public string PostBackUrl { get; set; }
        /// <summary>
        /// Gets or sets the validation group.
        /// </summary>
        public string ValidationGroup { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // Two render modes exist. Under a Page, it uses standard postback with event
            // validation. Without one, it uses the AhValidation client submit, keyed by the
            // ISimplePostControl key.
            if (Page != null)
            {
                // This throws unless the control is inside a server-side form.
                Page.VerifyRenderingInServerForm(this);
                var options = new PostBackOptions(this)
                {
                    Argument = this.CommandArgument,
                    PerformValidation = this.CausesValidation,
                    RequiresJavaScriptProtocol = true,
                    ValidationGroup = this.ValidationGroup
                };
                // Registration must happen at render so that ValidateEvent in RaisePostBackEvent
                // accepts the same argument on postback.
                Page.ClientScript.RegisterForEventValidation(options);
                // The postback goes in href, not onclick; RequiresJavaScriptProtocol makes it a
                // "javascript:" URL.
                this.Attributes["href"] = Page.ClientScript.GetPostBackEventReference(options);
            }
            else
            {
                // Posts the pair (key, "click"), which SetValue later compares against "click".
                var cmd = JavaScript.ToJson(new global::b<string, string>(((ISimplePostControl)this).Key, "click"));
                this.Attributes["onclick"] = string.Format("AhValidation.Submit(this,{0});", cmd);
            }
            base.AddAttributesToRender(writer);
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            // This rejects postbacks whose argument was not registered at render time.
            this.Page.ClientScript.ValidateEvent(this.UniqueID, eventArgument);
            // Validation runs but its result is not checked here; Click and Command fire either
            // way, so handlers must test Page.IsValid themselves.
            if (this.CausesValidation)
                this.Page.Validate(this.ValidationGroup);

            this.OnClick(EventArgs.Empty);
            // Click always fires before Command, and both fire on every postback.
            this.OnCommand(new CommandEventArgs(this.CommandName, this.CommandArgument));
        }

        protected virtual void OnClick(EventArgs e)
        {
            if (Click != null)
                Click(this, e);
        }
        protected virtual void OnCommand(CommandEventArgs e)
        {
            if (Command != null)
                Command(this, e);
        }

        string ISimplePostControl.Key { get; set; }
        void ISimplePostControl.SetValue(string value)
        {
            this.clicked = value == "click";
        }
        void ISimplePostControl.ProcessValidPost()
        {
            // In the page-free path only Click is raised; Command never fires.
            if (this.clicked)
                this.OnClick(EventArgs.Empty);
        }
    }
}

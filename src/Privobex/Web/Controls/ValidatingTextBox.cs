using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.WebControls;
using Privobex.Web.ClientResources;
using static Privobex.PrivobexLib;
using static Privobex.PrivobexLib.Util;

namespace Privobex.Web.Controls
{
    /// <summary>
    /// Similar to the WebControls.TextBox except has TextModes replaced with
    /// simple children, properties to more easily setting the children's
    /// settings, has a post value method, and an event to handle validation.
    /// </summary>
    public class ValidatingTextBox : TextBox, ISimpleValidatorEx, ISimpleValidationExpression, ISimpleValidator, IAttributeAccessor, IMandatoryClientIdPolicyContainer, ISimplePostControl, ISimpleControl
    {
        #region Static

        /// <summary>
        /// Replaced wholesale under ValidatorUpdateLock rather than mutated, so readers in
        /// CreateValidator can enumerate the current dictionary without locking; a reader sees
        /// either the old or the new map, never one half written.
        /// </summary>
        private static Dictionary<Type, Delegate> setValidatorPropertiesDelegates = new Dictionary<Type, Delegate>();

        /// <summary>
        /// Serializes writers only, so two concurrent SetValidatorDefaultProperties calls cannot
        /// each copy the same old map and lose one registration.
        /// </summary>
        private static readonly object ValidatorUpdateLock = new object();

        #endregion

        #region Fields

        private bool required;
        private string validationExpression;
        private ValidationDataType type;
        private ValidatorDisplay validatorDisplay;
        private string validatorText;
        /// <summary>
        /// Set once CreateChildControls runs; after that the validator settings are frozen because
        /// the validators already exist and would not see later changes.
        /// </summary>
        private bool childControlsCreated;

        #endregion

        #region Events
        private event ServerValidateEventHandler serverValidate;
        #endregion
        #region Contructors

        /// <summary>
        /// ValidatorText and ValidatorDisplay are assigned before ControlDefaulter runs, so
        /// registered defaults can override these two values.
        /// </summary>
        public ValidatingTextBox()
        {
            ValidatorText = "*";
            ValidatorDisplay = ValidatorDisplay.Dynamic;

            ControlDefaulter.InitializeControl(this);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Explicit implementation kept separate from the ServerValidate event; assigning it does
        /// not add a CustomValidator.
        /// </summary>
        Func<string, ValidationResults> ISimpleValidatorEx.ServerValidate { get; set; }
        string ISimpleValidatorEx.Value
        {
            get {return this.Text;}
            set {this.Text = value;}
        }
        string ISimplePostControl.Key { get; set; }
        /// <summary>
        /// This event to handle validation. The value can be accessed
        /// from <see cref="P:System.Web.UI.WebControls.TextBox.Text"/>.
        /// </summary>
        public event ServerValidateEventHandler ServerValidate
        {
            add
            {
                // The handler is copied onto a CustomValidator in CreateChildControls, and that
                // validator exists only if a handler is present then, so late subscribers would
                // never be attached.
                if (this.childControlsCreated)
                    throw new InvalidOperationException("This event may only be subscribed to before child controls have been created.");

                this.serverValidate += value;
            }
            remove { this.serverValidate -= value; }
        }
        /// <summary>
        /// Default placeholder text.
        /// </summary>
        public string DefaultText { get; set; }
        /// <summary>
        /// Text to use to indicate error without javascript. Defaults to *.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown when control's child controls
        /// have already been created, thus having this property change to it wouldn't
        /// have any effect.</exception>
        public string ValidatorText 
        {
            get { return this.validatorText; }
            set 
            {
                if (this.childControlsCreated)
                    throw new InvalidOperationException(
                           "This property may only be set before child controls have been created.");

                this.validatorText = value; 
            }
        }
        /// <summary>
        /// How the error should be displayed when javascript is not. Defaults
        /// to Dynamic.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown when control's child controls
        /// have already been created, thus having this property change to it wouldn't
        /// have any effect.</exception>
        public ValidatorDisplay ValidatorDisplay
        { 
            get { return this.validatorDisplay; } 
            set 
            {
                if (this.childControlsCreated)
                    throw new InvalidOperationException(
                           "This property may only be set before child controls have been created.");

                this.validatorDisplay = value; 
            }
        }
        /// <summary>
        /// If content is required in the textbox.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown when control's child controls
        /// have already been created, thus having this property change to it wouldn't
        /// have any effect.</exception>
        public bool Required 
        {
            get { return this.required; }
            set
            {
                if (this.childControlsCreated)
                    throw new InvalidOperationException(
                           "This property may only be set before child controls have been created.");

                this.required = value;
            }
        }
        /// <summary>
        /// Regular expression to validate the control's contents against.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown when control's child controls
        /// have already been created, thus having this property change to it wouldn't
        /// have any effect.</exception>
        public string ValidationExpression 
        {
            get { return this.validationExpression; }
            set
            {
                if (this.childControlsCreated)
                    throw new InvalidOperationException(
                           "This property may only be set before child controls have been created.");

                this.validationExpression = value;
            }
        }
        string ISimpleValidationExpression.FieldName { get; set; }
        ValidationType ISimpleValidationExpression.Type
        {
            // Casts by numeric value only, so ValidationType and ValidationDataType must keep
            // matching member values.
            get { return (ValidationType)this.Type; }
            set { this.Type = (ValidationDataType)value; }
        }
        string ISimpleValidationExpression.Pattern
        {
            get { return this.ValidationExpression; }
            set { this.ValidationExpression = value; }
        }
        int? ISimpleValidationExpression.MaxLength
        {
            get { return this.MaxLength; }
            // A null MaxLength becomes 0, which TextBox treats as no limit.
            set { this.MaxLength = value.GetValueOrDefault(); }
        }
        /// <summary>
        /// Data type of the input, when combined with DataType the CompareValidator
        /// is invoked to check the format of the input.
        /// </summary>
        public ValidationDataType Type
        {
            get { return this.type; }
            set
            {
                if (this.childControlsCreated)
                    throw new InvalidOperationException(
                           "This property may only be set before child controls have been created.");

                this.type = value;
            }
        }

        public IEnumerable<string> AutoCompleteValues { get; set; }

        #endregion

        #region Static Methods
        /// <summary>
        /// Allows you to set default properties on validators of a validator type.
        /// </summary>
        /// <typeparam name="TValidator">Type of validator to set properties on.</typeparam>
        /// <param name="setValidatorPropertiesDelegate">Delegate to set properties.</param>
        public static void SetValidatorDefaultProperties<TValidator>(Action<TValidator> setValidatorPropertiesDelegate)
            where TValidator : BaseValidator
        {
            if (setValidatorPropertiesDelegate == null)
                throw new ArgumentNullException(nameof(setValidatorPropertiesDelegate));

            lock (ValidatorUpdateLock)
            {
                // Copy-on-write: builds a new dictionary and swaps the reference, so in-flight
                // enumerations keep the old snapshot.
                setValidatorPropertiesDelegates = new Dictionary<Type, Delegate>(setValidatorPropertiesDelegates)
                                                            {
                                                                { typeof(TValidator), setValidatorPropertiesDelegate }
                                                            };
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Creates the validator of type with required custom
        /// input ValidatingTextBox properties.
        /// </summary>
        /// <typeparam name="TValidator">Type of validator to create.</typeparam>
        /// <returns>Newly created validator.</returns>
        protected virtual TValidator CreateValidator<TValidator>()
            where TValidator : BaseValidator, new()
        {
            var validator = new TValidator()
                                {
                                    Text = this.ValidatorText,
                                    Display = this.ValidatorDisplay,
                                    ControlToValidate = this.ID,
                                    CssClass = "validating-textbox-error"
                                };

            // Walk goes from the most derived type upward, so a stack is used to run the delegates
            // in base-first order.
            var getDelegates = new Stack<Delegate>(10);
            // Stops when the type is no longer a BaseValidator, so defaults on Label or WebControl
            // are never applied here.
            for (Type type = validator.GetType(); typeof(BaseValidator).IsAssignableFrom(type); type = type.BaseType)
            {
                Delegate del = setValidatorPropertiesDelegates.GetValueOrDefault(type);
                if (del != null)
                    getDelegates.Push(del);
            }

            while (getDelegates.Count > 0)
                getDelegates.Pop().DynamicInvoke(validator);

            return validator;
        }

        protected override void CreateChildControls()
        {
            // Without a Page the validators cannot take part in validation, so none are built and
            // the settings stay editable.
            if (this.Page == null)
                return;

            this.childControlsCreated = true;

            // Validators reference this control by ID through ControlToValidate, so an ID must
            // exist before they are created.
            this.EnsureID();

            if (this.Required)
                this.Controls.Add(this.CreateValidator<RequiredFieldValidator>());

            // String is the default Type and needs no format check; any other type adds a
            // DataTypeCheck CompareValidator.
            if (this.Type != ValidationDataType.String)
            {
                var validator = this.CreateValidator<CompareValidator>();
                validator.Type = this.Type;
                validator.Operator = ValidationCompareOperator.DataTypeCheck;
                this.Controls.Add(validator);
            }

            if (!string.IsNullOrEmpty(this.ValidationExpression))
            {
                var validator = this.CreateValidator<RegularExpressionValidator>();
                validator.ValidationExpression = this.ValidationExpression;
                this.Controls.Add(validator);
            }

            if(this.serverValidate != null)
            {
                var validator = this.CreateValidator<CustomValidator>();
                validator.ServerValidate += this.serverValidate;
                this.Controls.Add(validator);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Builds the validators during Init so they exist before postback validation; from
            // this point the settings setters throw.
            this.EnsureChildControls();
        }
        protected override void OnPreRender(EventArgs e)
        {
            // The jQuery UI script is requested only when autocomplete values are set on a visible
            // box; an empty list still includes it.
            if(this.Visible && this.AutoCompleteValues != null)
                this.IncludeClientResourceInPage(PrivobexLibCR.jqui_core);

            base.OnPreRender(e);
        }
		/// <summary>
		/// Appends to the existing onkeypress so prior handlers run first, then allows control
		/// codes (31 or below) and the digits 48 to 57; Double also allows 46. A second call
		/// appends the filter again.
		/// </summary>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if(this.Type == ValidationDataType.Integer || this.Type == ValidationDataType.Double)
			{
				var oldKeyPress = this.Attributes["onkeypress"];
				string newKeyPress = oldKeyPress
										 + "var c = event.which || event.keyCode; return "
										 + (this.Type == ValidationDataType.Integer
												? "c <= 31 || (c >= 48 && c <= 57)"
												: "c <= 31 || c == 46 || (c >= 48 && c <= 57)")
										 + ";";

				this.Attributes["onkeypress"] = newKeyPress;
			}

            // Whitespace-only DefaultText is ignored and no placeholder attribute is set.
            if(!string.IsNullOrWhiteSpace(this.DefaultText))
                this.Attributes["placeholder"] = this.DefaultText;

			// With no Page the base attribute rendering is skipped and only this.Attributes is
			// updated; WriteHtml relies on that when running outside a page.
			if(this.Page != null)
				base.AddAttributesToRender(writer);
		}
        protected override void Render(HtmlTextWriter writer)
        {
            if(!this.Visible)
            {
                return;
            }

			base.Render(writer);
            // a text box writes no children; its validators follow the input
            this.RenderChildren(writer);

            // Runs only when visible, after the input markup, so the script follows the element it
            // refers to.
            this.PostRender(writer);
		}

		protected virtual void PostRender(HtmlTextWriter writer)
		{
			// The values are copied once so they are enumerated a single time, even if the source
			// is a lazy sequence.
			List<string> autocomplete = null;
			if (this.AutoCompleteValues != null)
				autocomplete = new List<string>(this.AutoCompleteValues);

			// A script block is written when DefaultText is set even without autocomplete, which
			// gives an empty ready handler.
			if (!string.IsNullOrWhiteSpace(this.DefaultText) || (autocomplete != null && autocomplete.Count > 0))
			{
				writer.Write("<script type=\"text/javascript\">");
				writer.Write("$(function(){");

				if(autocomplete != null && autocomplete.Count > 0)
				{
					writer.Write("$('#{0}').autocomplete(", ClientID);
					// minLength 0 together with the focus handler that searches for '' opens the
					// full list as soon as the box is focused.
					JavaScript.WriteJson(writer, new { source = autocomplete, minLength = 0 });
					writer.Write(").focus(function(){ $(this).autocomplete('search',''); });");
				}

				writer.Write("});");
				writer.Write("</script>");
			}
		}

        ValidationResults ISimpleValidator.Validate()
        {
            // The ServerValidate event runs only when the built-in checks pass, so its handlers
            // may assume a required, well-formed value.
            var results = ISimpleValidatorExtensions.DoValidate(this);

            if(results.IsValid)
            {
                var e = new ServerValidateEventArgs(this.Text, true);

                this.serverValidate?.Invoke(this, e);

                if(!e.IsValid)
                    results = new ValidationResults(false, this.ValidatorText);
            }

            // Results are serialized onto the element so client script can show server-side
            // outcomes.
            this.Attributes["inedojq-validationresults"] = JavaScript.ToJson(results);
            return results;
        }
        void ISimplePostControl.SetValue(string value)
        {
            this.Text = value;
        }
        void ISimplePostControl.ProcessValidPost()
        {
            // we don't do anything, since the Text property is set by the post controller
        }
        /// <summary>
        /// Always asks for an id, since the autocomplete script and the validators find the box by
        /// id.
        /// </summary>
        bool? IMandatoryClientIdPolicyContainer.IsIdRequired => true;
        #endregion

        void ISimpleControl.WriteHtml(HtmlTextWriter writer)
        {
            this.WriteHtml(writer);
        }
        /// <summary>
        /// Renders without the page lifecycle; every value goes through this.Attributes, so
        /// attributes left over from earlier renders are written again.
        /// </summary>
        protected virtual void WriteHtml(HtmlTextWriter writer)
        {
            this.AddAttributesToRender(writer);
            this.AddValidatorAttribute();

            // An id is added when either ID or ClientID is non-empty; name always comes from the
            // post key, and may be null.
            if (!string.IsNullOrEmpty(this.ID) || !string.IsNullOrEmpty(this.ClientID))
                this.Attributes["id"] = this.ClientID;

            this.Attributes["name"] = ((ISimplePostControl)this).Key;

            if (this.TextMode != TextBoxMode.MultiLine && this.TextMode != TextBoxMode.Password)
                this.Attributes["value"] = this.Text;

            if (this.TextMode == TextBoxMode.MultiLine)
            {
                // A textarea carries its text as content, and the encoded text keeps markup in the
                // value from being parsed.
                foreach (string attrKey in this.Attributes.Keys)
                    writer.AddAttribute(attrKey, this.Attributes[attrKey]);

                writer.RenderBeginTag("textarea");
                writer.WriteEncodedText(this.Text);
                writer.RenderEndTag();
            }
            else
            {
                // A password's text is never written back to the client.
                if (this.TextMode == TextBoxMode.Password)
                    this.Attributes["type"] = "password";
                else
                {
                    this.Attributes["type"] = "text";
                    this.Attributes["value"] = this.Text;
                }

                foreach (string attrKey in this.Attributes.Keys)
                    writer.AddAttribute(attrKey, this.Attributes[attrKey]);

                writer.RenderBeginTag("input");
                writer.RenderEndTag();
            }

            this.PostRender(writer);
        }
    }
}

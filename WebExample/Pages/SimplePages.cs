using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using ValidationDataType = System.Web.UI.WebControls.ValidationDataType;
using Privobex.Web;
using Privobex.Web.ClientResources;
using Privobex.Web.Controls;
using Privobex.Web.Controls.SimpleHtml;
using Privobex.Web.Handlers;
using Privobex.Web.HttpArgs;
using Privobex.Web.PageFree;

namespace WebExample.Pages
{
    /// <summary>
    /// The start page: links to every part of the example.
    /// </summary>
    [CanonicalUrl("/")]
    [AlternateUrl("/home", RedirectType = RedirectType.Permanent)]
    [AlternateUrl("/index")]
    [PageTitle("Privobex web example")]
    public sealed class HomePage : SimplePageBase
    {
        protected override void Initialize()
        {
            base.Initialize();
            this.IncludeClientResource(ValdeTorCR.ValdeTorSimplePage);
            // The "Greeting" argument name matches the FormPage property that binds it.
            this.MainContent.Add(new Ul(
                new Li(new A(HttpArgumentProvider.BuildUrl<FormPage>(Arg("Greeting", "hi")), "Form with arguments and validation")),
                new Li(new A("/items/7", "Item 7 (regex URL)")),
                new Li(new A("/dp", "DP page")),
                new Li(new A("/webforms", "WebForms page")),
                new Li(new A(DynamicHttpHandling.GetJavascriptDataUrl<int, int, object>(ExampleCalls.Add) + "?a=2&b=3", "Ajax: 2 + 3")),
                new Li(new A(DynamicHttpHandling.GetJavascriptDataUrl((System.Action<HttpContext>)ExampleCalls.Echo) + "?text=hi", "Echo"))
            ));
        }
    }

    /// <summary>
    /// Binds a query argument and, on POST, binds and validates its fields.
    /// </summary>
    [CanonicalUrl("/form")]
    [PageTitle("Form")]
    public sealed class FormPage : SimplePageBase
    {
        /// <summary>
        /// The IDs match the Label For values and the post keys set below; renaming one without the
        /// others breaks that link.
        /// </summary>
        private readonly ValidatingTextBox name = new ValidatingTextBox { ID = "name", Required = true };
        private readonly ValidatingTextBox age = new ValidatingTextBox { ID = "age", Type = ValidationDataType.Integer };

        [QueryStringArgument(IsOptional = true)]
        public string Greeting { get; set; }

        protected override void Initialize()
        {
            base.Initialize();
            // Must run before Greeting is read below; until then the property is still unset.
            HttpArgumentProvider.InitializeArguments(this, this.Context);
            this.IncludeClientResource(ValdeTorCR.ValdeTorSimplePage);

            ((ISimpleValidationExpression)this.name).FieldName = "Name";
            ((ISimplePostControl)this.name).Key = "name";
            ((ISimpleValidationExpression)this.age).FieldName = "Age";
            ((ISimplePostControl)this.age).Key = "age";

            this.MainContent.Add(new P("Greeting: " + (this.Greeting ?? "(none)")));
            // WriteOutcome runs when this control renders, and adding it first places the outcome
            // above the fields.
            this.MainContent.Add(new RenderDelegator(this.WriteOutcome));
            this.MainContent.Add(new P(new Label("Name ") { For = "name" }, this.name));
            this.MainContent.Add(new P(new Label("Age ") { For = "age" }, this.age));
            this.MainContent.Add(new Element("input", new ElementAttribute("type", "submit"), new ElementAttribute("value", "Save")));
        }

        private void WriteOutcome(HtmlTextWriter writer)
        {
            // A plain GET shows no outcome, because nothing has been posted or validated yet.
            if (!this.IsPostBack)
                return;
            if (this.IsValid)
            {
                InfoBox.Success("Saved " + this.name.Text + ".").WriteHtml(writer);
                return;
            }
            // Only failed results are listed, one item per message.
            InfoBox.Error(new Ul(this.ValidationResults.Where(r => !r.IsValid).Select(r => new Li(r.Message)))).WriteHtml(writer);
        }
    }

    /// <summary>
    /// A page mapped by a regular expression, shown in a modal dialog.
    /// </summary>
    [RegexUrl("/items/(?<id>[0-9]+)")]
    [ModalPage(Width = 400, Height = 300)]
    public sealed class ItemPage : SimplePageBase
    {
        protected override void Initialize()
        {
            base.Initialize();
            // Reads the trailing digits of the path rather than the route's id group; a path not
            // ending in digits gives an empty id.
            var id = Regex.Match(this.Context.Request.Path, "[0-9]+$").Value;
            this.Title = "Item " + id;
            this.MainContent.Add(new P("This is item " + id + "."));
        }
    }
}

using System.Linq;
using Privobex.Web;
using Privobex.Web.ClientResources;
using Privobex.Web.DP;
using Privobex.Web.PageFree;

namespace WebExample.Pages
{
    public sealed class DpExampleIn
    {
        public string Name { get; set; }
    }

    public sealed class DpExampleOut
    {
        /// <summary>
        /// Both rules apply: Required rejects a missing name, and NameValidator rejects one
        /// containing digits.
        /// </summary>
        [DpValidate(Required = true, ServerValidatorType = typeof(NameValidator))]
        public string Name { get; set; }
        public string Greeting { get; set; }
    }

    /// <summary>
    /// Rejects names with digits in them (asked for by the page's "validate" posts).
    /// </summary>
    public sealed class NameValidator : IDpServerValidator
    {
        public ValidationResults Validate(string propertyName, object propertyValue, object data)
        {
            // A null or non-string value is treated as empty and passes, so emptiness is left to
            // Required.
            var text = propertyValue as string ?? string.Empty;
            return text.Any(char.IsDigit)
                ? new ValidationResults(false, propertyName + " may not contain digits.")
                : new ValidationResults(true, null);
        }
    }

    /// <summary>
    /// A DP page: GET renders Pages/DpExample.html with the model, POST answers with JSON.
    /// </summary>
    [CanonicalUrl("/dp")]
    [PageTitle("DP example")]
    public sealed class DpExamplePage : DpPageBase<DpExampleIn, DpExampleOut>
    {
        protected override string GetBaseResourcePath() => "Pages/DpExample";
        protected override StylesheetResource GetStylesheetResource() => null;
        protected override JavaScriptResource GetJavascriptResource() => null;

        protected override void IncludePageClientResources()
        {
            base.IncludePageClientResources();
            this.IncludeClientResource(ValdeTorCR.ValdeTorDpPage);
        }

        /// <summary>
        /// The initial name has no digits, so the first render already satisfies NameValidator.
        /// </summary>
        public override DpExampleOut CreateInitialData() => new DpExampleOut { Name = "World", Greeting = "Hello, World" };
        /// <summary>
        /// The greeting is built from the posted name as is; a null name gives "Hello, ".
        /// </summary>
        public override DpExampleOut ProcessData(DpExampleIn data) => new DpExampleOut { Name = data.Name, Greeting = "Hello, " + data.Name };
    }
}

/*
 * Renders a "dp-tagtextbox" element with a tag list, a selected-tags binding, default text and a
 * tag-creation flag. Extra knockout binds can be passed to the constructor as element content.
 */
using System.Collections.Generic;
using System.Web;
using Privobex.Web.ClientResources;

namespace Privobex.Web.DP
{
    public sealed class DpTagTextBox : DpComponent
    {
        public DpTagTextBox() : base("dp-tagtextbox") { }
        public DpTagTextBox(params KoBindAttribute[] additionalBinds) : base("dp-tagtextbox", additionalBinds) { }

        public bool AllowTagCreation { get; set; }
        public string DefaultText { get; set; }
        public KoBindingExpression<IEnumerable<string>> SelectedTags { get; set; }
        public IEnumerable<string> Tags { get; set; }

        protected override void AddRequiredClientResources(IClientResourceHost host)
        {
            host.IncludeClientResource(ValdeTorCR.dp_tagtextbox);
        }
        /// <summary>
        /// DefaultText is JavaScript-encoded inside double quotes, so a null DefaultText becomes an
        /// empty quoted string. SelectedTags goes through its string cast. The other two values go
        /// through KoBindingExpression.Format.
        /// </summary>
        protected override Dictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string>
            {
                {"AllowTagCreation", KoBindingExpression.Format(this.AllowTagCreation)},
                {"DefaultText", HttpUtility.JavaScriptStringEncode(this.DefaultText, true)},
                {"Tags", KoBindingExpression.Format(this.Tags)},
                {"SelectedTags", (string)this.SelectedTags}
            };
        }
    }
}

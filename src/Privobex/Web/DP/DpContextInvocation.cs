using System;
using System.Collections.Generic;

namespace Privobex.Web.DP
{
    /// <summary>
    /// What a page or control hands to the client's DpContext: the model, its computed and
    /// validated properties, and where to post.
    /// </summary>
    public sealed class DpContextInvocation
    {
        public string Binder { get; set; }
        public IEnumerable<DpComputedProperty> Computeds { get; set; }
        public object Data { get; set; }
        public string PostUrl { get; set; }
        public int? RefreshInterval { get; set; }
        public string RootElementId { get; set; }
        public IEnumerable<DpValidatedProperty> Validators { get; set; }
    }

    public sealed class DpComputedProperty
    {
        public string Name { get; set; }
        /// <summary>
        /// A script function written into the JSON as it stands.
        /// </summary>
        public object Computed { get; set; }
    }

    public sealed class DpValidatedProperty
    {
        public string Name { get; set; }
        public Dictionary<string, object> Validator { get; set; }
    }

    /// <summary>
    /// Makes a model property a computed on the client; Expression is the body's script.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class DpComputedAttribute : Attribute
    {
        public DpComputedAttribute(string expression)
        {
            this.Expression = expression;
        }

        public string Expression { get; }
    }

    /// <summary>
    /// Validation rules of a model property: checked on the client, and by ServerValidatorType
    /// (an <see cref="IDpServerValidator"/>) through a "validate" post.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class DpValidateAttribute : Attribute
    {
        public bool Required { get; set; }
        public string Pattern { get; set; }
        public Type ServerValidatorType { get; set; }

        internal void ApplyToJsonValidator(Dictionary<string, object> validator)
        {
            if (this.Required)
                validator["Required"] = true;
            if (!string.IsNullOrEmpty(this.Pattern))
                validator["Pattern"] = this.Pattern;
            if (this.ServerValidatorType != null)
                validator["Server"] = true;
        }
    }
}

using System;
using System.Globalization;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace Privobex.Web.DP
{
    /// <summary>
    /// A Knockout binding expression as written into a component's params attribute: either a
    /// view-model expression (from a string) or a constant formatted as a script literal.
    /// </summary>
    public class KoBindingExpression
    {
        protected KoBindingExpression(string expression)
        {
            this.Expression = expression;
        }

        public string Expression { get; }

        /// <summary>
        /// Formats a value as a script literal; an expression is written as it stands.
        /// </summary>
        public static string Format(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case KoBindingExpression expression:
                    return expression.Expression ?? "null";
                case bool b:
                    return b ? "true" : "false";
                case Enum e:
                    return JsonConvert.ToString(e.ToString());
                case Unit u:
                    return JsonConvert.ToString(u.ToString(CultureInfo.InvariantCulture));
                case IFormattable f when !(value is DateTime):
                    return f.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return JsonConvert.SerializeObject(value);
            }
        }

        public static explicit operator string(KoBindingExpression expression) => expression?.Expression;
        public static explicit operator KoBindingExpression(string expression) => expression == null ? null : new KoBindingExpression(expression);

        public override string ToString() => this.Expression;
    }

    /// <summary>
    /// A binding expression of a known type; a constant of that type converts to its literal.
    /// </summary>
    public sealed class KoBindingExpression<T> : KoBindingExpression
    {
        private KoBindingExpression(string expression)
            : base(expression)
        {
        }

        public static implicit operator KoBindingExpression<T>(T value) => new KoBindingExpression<T>(Format(value));
    }

    /// <summary>
    /// One Knockout binding ("name: expression") added to an element's data-bind attribute.
    /// </summary>
    public sealed class KoBindAttribute : Controls.ElementAttribute
    {
        public KoBindAttribute(string bindingName, string expression)
            : base("data-bind", bindingName + ": " + expression)
        {
        }

        protected internal override void SetOnAccessor(System.Web.UI.IAttributeAccessor attributeSource)
        {
            var existing = attributeSource.GetAttribute(this.Name);
            attributeSource.SetAttribute(this.Name, string.IsNullOrEmpty(existing) ? (string)this.Value : existing + ", " + this.Value);
        }
    }

    /// <summary>
    /// Builds the framework's Knockout bindings.
    /// </summary>
    public static class KoBind
    {
        /// <summary>
        /// Binds the element to a DpContext action, e.g. "Post" (see DP.js).
        /// </summary>
        public static KoBindAttribute DP(string action) => new KoBindAttribute("dp", JsonConvert.ToString(action));
    }
}

using System;
using System.Web.UI;

namespace Privobex.Web.Controls
{
    /// <summary>
    /// Represents a simple validatior.
    /// </summary>
    internal interface ISimpleValidatorEx : ISimpleValidationExpression, ISimpleValidator, IAttributeAccessor
    {
        /// <summary>
        /// Gets or sets the default text to display if invalid.
        /// </summary>
        string DefaultText { get; set; }
        /// <summary>
        /// Gets or sets a delegate that performs external validation.
        /// </summary>
        Func<string, ValidationResults> ServerValidate { get; set; }
        /// <summary>
        /// gets or sets the value passed to the validation delegate.
        /// </summary>
        string Value { get; set; }
    }
}

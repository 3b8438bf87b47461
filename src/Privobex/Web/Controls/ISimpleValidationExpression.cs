namespace Privobex.Web.Controls
{
    /// <summary>
    /// Represents a simple validation expression.
    /// </summary>
    public interface ISimpleValidationExpression
    {
        /// <summary>
        /// Gets or sets the server control that must be populated.
        /// </summary>
        string FieldName { get; set; }
        /// <summary>
        /// Gets or sets whether or not the server control must be populated.
        /// </summary>
        bool Required { get; set; }
        /// <summary>
        /// Gets or sets the type of validation applied.
        /// </summary>
        ValidationType Type { get; set; }
        /// <summary>
        /// Gets or sets a regular expression used to determine if the server control contains valid data.
        /// </summary>
        string Pattern { get; set; }
        /// <summary>
        /// Gets or sets the maximum length of the text that may be entered in the server control.
        /// </summary>
        int? MaxLength { get; set; }
    }
}

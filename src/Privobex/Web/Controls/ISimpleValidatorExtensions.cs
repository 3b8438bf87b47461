using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web.UI;
using static Privobex.PrivobexLib.Util;

namespace Privobex.Web.Controls
{
    /// <summary>
    /// Runs the server side of a simple validator's rules and writes them for the client script.
    /// </summary>
    internal static class ISimpleValidatorExtensions
    {
        /// <summary>
        /// Checks, in order, required, type, pattern and length, then the ServerValidate delegate;
        /// the first failure wins. An empty value that is not required passes.
        /// </summary>
        public static ValidationResults DoValidate(this ISimpleValidatorEx validator)
        {
            var value = validator.Value;
            var name = string.IsNullOrEmpty(validator.FieldName) ? "This field" : validator.FieldName;

            if (string.IsNullOrWhiteSpace(value))
            {
                if (validator.Required)
                    return new ValidationResults(false, name + " is required.");
                return new ValidationResults(true, null);
            }

            switch (validator.Type)
            {
                case ValidationType.Integer:
                    if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.CurrentCulture, out _))
                        return new ValidationResults(false, name + " must be a whole number.");
                    break;
                case ValidationType.Double:
                    if (!double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out _))
                        return new ValidationResults(false, name + " must be a number.");
                    break;
                case ValidationType.Date:
                    if (!DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out _))
                        return new ValidationResults(false, name + " must be a date.");
                    break;
            }

            if (!string.IsNullOrEmpty(validator.Pattern) && !Regex.IsMatch(value, "^(?:" + validator.Pattern + ")$"))
                return new ValidationResults(false, name + " is not in the expected format.");

            if (validator.MaxLength > 0 && value.Length > validator.MaxLength)
                return new ValidationResults(false, $"{name} must be at most {validator.MaxLength} characters.");

            return validator.ServerValidate?.Invoke(value) ?? new ValidationResults(true, null);
        }

        /// <summary>
        /// Writes the rules as a JSON attribute that the client validation script reads.
        /// </summary>
        public static void AddValidatorAttribute(this ISimpleValidatorEx validator)
        {
            validator.SetAttribute("inedojq-validation", JavaScript.ToJson(new
            {
                validator.FieldName,
                validator.Required,
                Type = (int)validator.Type,
                validator.Pattern,
                validator.MaxLength
            }));
        }
    }
}

/*
 * Turns a name and a text value from user input into the form needed to store a variable: a
 * prefixed runtime name, a type code and the UTF-8 bytes of the value. Parse picks the type from
 * the value's leading characters and its parsed form.
 */
using System;
using Privobex.Data;
using Inedo.ExecutionEngine;
using Inedo.ExecutionEngine.Variables;
using Privobex.Web;

namespace Privobex.Otter.Variables
{
    public sealed class VariableInputData
    {
        private VariableInputData(string prefixedName, string value, string variableTypeCode)
        {
            this.Name = RuntimeVariableName.Parse(prefixedName);
            this.Value = PrivobexLib.UTF8Encoding.GetBytes(value ?? "");
            this.VariableTypeCode = variableTypeCode;
        }

        public RuntimeVariableName Name { get; }
        public string VariableTypeCode { get; }
        public byte[] Value { get; }

        public static VariableInputData Parse(string name, string value)
        {
            // A null or empty name or value yields null instead of an object.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(value))
                return null;

            // Leading sigils are stripped and replaced by the one matching the value's type; for
            // example "@list" with the plain value "x" becomes "$list" with code S.
            var baseName = name.Trim().TrimStart('$', '@', '%');

            // Only values beginning with %(, @( or a backtick are parsed; any other value is
            // stored verbatim as a scalar.
            if (!value.StartsWith("%(") && !value.StartsWith("@(") && !value.StartsWith("`"))
                return new VariableInputData("$" + baseName, value, "S");

            // The stored text is the ToString form of the parsed value, not the raw input.
            var processedValue = ProcessedString.Parse((value ?? "").Trim());
            switch (processedValue.Value)
            {
                case ArrayTextValue _:
                    return new VariableInputData("@" + baseName, processedValue.ToString(), "V");
                case MapTextValue _:
                    return new VariableInputData("%" + baseName, processedValue.ToString(), "M");
                default:
                    return new VariableInputData("$" + baseName, processedValue.ToString(), "S");
            }
        }
    }
}

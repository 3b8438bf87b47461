/*
 * Turns one method parameter into a console option. The constructor reads the parameter's type,
 * default value and attributes once. A value given on the command line is then stored either by
 * SetValue, which parses the text to the parameter type, or by SetFlag for switches, and is read
 * back through CurrentValue.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Privobex.Consolation
{
    internal sealed class CommandConsoleOption : ConsoleOption
    {
        private ParameterInfo parameter;
        /// <summary>
        /// Stays null until SetValue or SetFlag runs; the parameter's default is kept apart in
        /// DefaultValue.
        /// </summary>
        private object currentValue;

        internal CommandConsoleOption(ParameterInfo parameter)
            : base(parameter)
        {
            this.parameter = parameter;

            // Both bool and nullable bool parameters count as switches.
            this.IsFlag = parameter.ParameterType == typeof(bool) || parameter.ParameterType == typeof(bool?);
            if (parameter.HasDefaultValue)
                this.DefaultValue = parameter.DefaultValue;

            this.IsPositional = Attribute.IsDefined(parameter, typeof(PositionalArgumentAttribute));
            this.IsRequired = Attribute.IsDefined(parameter, typeof(RequiredValueAttribute));

            var browsable = (BrowsableAttribute)Attribute.GetCustomAttribute(parameter, typeof(BrowsableAttribute));
            // A parameter without BrowsableAttribute counts as browsable.
            this.IsBrowsable = browsable != null ? browsable.Browsable : true;
        }

        public override object CurrentValue { get { return this.currentValue; } }
        public bool IsPositional { get; }
        public bool IsRequired { get; }
        public bool IsBrowsable { get; }

        public override void SetValue(string valueText)
        {
            this.currentValue = ParseValue(valueText, this.parameter.ParameterType);
        }

        public override void SetFlag(bool enableDisable)
        {
            this.currentValue = enableDisable;
        }
    }
}

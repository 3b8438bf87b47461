using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Privobex.Consolation
{
    /// <summary>
    /// An option of a console command, read from a method parameter: its name, aliases
    /// ([ConsoleAlias]) and description ([Description]).
    /// </summary>
    public abstract class ConsoleOption
    {
        protected ConsoleOption(ParameterInfo parameter)
        {
            if (parameter == null)
                throw new ArgumentNullException(nameof(parameter));

            this.Name = parameter.Name;
            this.Aliases = parameter.GetCustomAttributes<ConsoleAliasAttribute>().Select(a => a.Alias).ToArray();
            this.Description = parameter.GetCustomAttribute<DescriptionAttribute>()?.Description;
        }

        public string Name { get; }
        public string[] Aliases { get; }
        public string Description { get; }
        /// <summary>
        /// True for a switch that takes no value (-name).
        /// </summary>
        public bool IsFlag { get; protected set; }
        public object DefaultValue { get; protected set; }
        public abstract object CurrentValue { get; }

        public abstract void SetValue(string valueText);
        public abstract void SetFlag(bool enableDisable);

        public bool IsNamed(string name)
        {
            return string.Equals(this.Name, name, StringComparison.OrdinalIgnoreCase)
                || this.Aliases.Any(a => string.Equals(a, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Converts the text of an option to the parameter's type.
        /// </summary>
        public static object ParseValue(string valueText, Type type)
        {
            var targetType = Nullable.GetUnderlyingType(type) ?? type;
            if (targetType == typeof(string))
                return valueText;
            if (targetType.IsEnum)
                return Enum.Parse(targetType, valueText, true);

            return TypeDescriptor.GetConverter(targetType).ConvertFromInvariantString(valueText);
        }
    }
}

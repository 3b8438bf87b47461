using System;
using System.Collections.Generic;
using System.Linq;
using Privobex.Extensibility;
using Privobex.Extensibility.ScriptLanguages;
using Privobex.Extensibility.VariableTemplates;
using Inedo.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Privobex.Otter.Jobs
{
    [JsonConverter(typeof(TemplateVariableConverter))]
    public sealed class TemplateVariable : IVariableTemplate
    {
        private readonly List<string> listValues = new List<string>();

        /// <summary>
        /// The name of the variable as it will appear in script. Must be alpha-numeric characters and underscores.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// A description of this variable as it will appear in the user interface.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// The variable type (Text, List, Constant, etc.)
        /// </summary>
        [JsonConverter(typeof(VariableTemplateTypeConverter))]
        public VariableTemplateType Type { get; set; }
        /// <summary>
        /// The initial text as it will appear in the text box, or the value when checked.
        /// </summary>
        public string InitialValue { get; set; }
        /// <summary>
        /// Whether this variable is required.
        /// </summary>
        public bool Required { get; set; }
        /// <summary>
        /// Whether this variable is sensitive (password, etc.); should not be shown in the UI.
        /// </summary>
        public bool Sensitive { get; set; }
        /// <summary>
        /// A custom rendering type for the variable.
        /// </summary>
        public string CustomRenderer { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public TemplateVariableUsage Usage { get; set; }
        /// <summary>
        /// The value when checked; only used if the variable is a checkbox.
        /// </summary>
        public string ValueWhenChecked { get; set; }
        /// <summary>
        /// The list values; only used if the variable type is a list.
        /// </summary>
        public IList<string> ListValues
        {
            get
            {
                return this.listValues;
            }
            // An empty list, or one holding a single empty string, is stored as no values, so
            // ListValues is then not serialized.
            set
            {
                this.listValues.Clear();
                if (value != null && value.Count != 0 && !(value.Count == 1 && string.IsNullOrEmpty(value[0])))
                    this.listValues.AddRange(value);
            }
        }
        /// <summary>
        /// Lets the serializer leave ListValues out of the JSON when it is empty.
        /// </summary>
        public bool ShouldSerializeListValues() => this.listValues.Count > 0;
        /// <summary>
        /// Whether the list is restricted to the set of predefined ListValues; only used if the variable type is a list.
        /// </summary>
        public bool ListRestrict { get; set; } = true;
        /// <summary>
        /// Whether the list can have multiple values selected; only used if the variable type is a list.
        /// </summary>
        public bool ListMultiple { get; set; }

        IReadOnlyList<string> IVariableTemplate.ListValues => this.listValues;

        public static TemplateVariable FromScriptParameterInfo(ScriptParameterInfo param)
        {
            var info = new TemplateVariable
            {
                Name = param.Name,
                Description = param.Description,
                InitialValue = param.DefaultValue,
                Sensitive = param.Sensitive,
                Required = !param.Optional,
                Usage = param.Usage switch
                {
                    ScriptParameterUsage.Default or ScriptParameterUsage.Input => TemplateVariableUsage.Input,
                    ScriptParameterUsage.Environment => TemplateVariableUsage.Environment,
                    ScriptParameterUsage.Arguments => TemplateVariableUsage.Arguments,
                    _ => TemplateVariableUsage.None
                }
            };

            if (param.Type == ScriptParameterType.Checkbox)
            {
                info.Type = VariableTemplateType.Checkbox;
            }
            else if (param.Type == ScriptParameterType.CheckboxWithValue)
            {
                info.Type = VariableTemplateType.Checkbox;
                // For CheckboxWithValue the checked value is the parameter's own name.
                info.ValueWhenChecked = param.Name;
            }
            else if (param.Type == ScriptParameterType.MultiSelectList)
            {
                info.Type = VariableTemplateType.List;
                // ListValues is set even with no suggestions, giving an empty list of type List
                // that keeps the default ListRestrict.
                info.ListValues = param.SuggestableValues?.ToList();
                if (param.SuggestableValues?.Count > 0)
                {
                    info.ListRestrict = true;
                    info.ListMultiple = true;
                }
            }
            else if (param.SuggestableValues?.Count > 0)
            {
                info.Type = VariableTemplateType.List;
                info.ListRestrict = true;
                info.ListValues = param.SuggestableValues?.ToList();
            }
            else
            {
                info.Type = VariableTemplateType.Text;
            }

            return info;
        }

        private void setTypeAndSource(string variableType, string listSourceXml)
        {
            // DynamicList takes its type from the ListSourceXml property rather than from the Type
            // string.
            if (listSourceXml != null && string.Equals(variableType, "DynamicList", StringComparison.OrdinalIgnoreCase))
            {
                this.Type = Persistence.DeserializeFromPersistedObjectXml<VariableTemplateType>(listSourceXml);
                return;
            }

            // A missing or empty type means Text; the names match without regard to case.
            if (string.IsNullOrEmpty(variableType) || string.Equals(variableType, "Text", StringComparison.OrdinalIgnoreCase))
            {
                this.Type = VariableTemplateType.Text;
                return;
            }
            if (string.Equals(variableType, "List", StringComparison.OrdinalIgnoreCase))
            {
                this.Type = VariableTemplateType.List;
                return;
            }
            if (string.Equals(variableType, "Checkbox", StringComparison.OrdinalIgnoreCase))
            {
                this.Type = VariableTemplateType.Checkbox;
                return;
            }
            if (string.Equals(variableType, "Constant", StringComparison.OrdinalIgnoreCase))
            {
                this.Type = VariableTemplateType.Constant;
                return;
            }

            // Any other type string is taken as persisted XML for a custom type.
            this.Type = Persistence.DeserializeFromPersistedObjectXml<VariableTemplateType>(variableType);
        }

        private sealed class VariableTemplateTypeConverter : JsonConverter<VariableTemplateType>
        {
            public override bool CanRead => false;
            public override VariableTemplateType ReadJson(JsonReader reader, Type objectType, VariableTemplateType existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override void WriteJson(JsonWriter writer, VariableTemplateType value, JsonSerializer serializer)
            {
                // Null is written as Text, so the writer and setTypeAndSource agree on the
                // default.
                if (value == null || value == VariableTemplateType.Text)
                    writer.WriteValue("Text");
                else if (value == VariableTemplateType.List)
                    writer.WriteValue("List");
                else if (value == VariableTemplateType.Checkbox)
                    writer.WriteValue("Checkbox");
                else if (value == VariableTemplateType.Constant)
                    writer.WriteValue("Constant");
                else
                    writer.WriteValue(Persistence.SerializeToPersistedObjectXml(value));
            }
        }
        /// <summary>
        /// Reads only; writing falls back to default serialization, where Type goes through
        /// VariableTemplateTypeConverter.
        /// </summary>
        private sealed class TemplateVariableConverter : JsonConverter<TemplateVariable>
        {
            public override TemplateVariable ReadJson(JsonReader reader, Type objectType, TemplateVariable existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                var variable = new TemplateVariable();
                var obj = JObject.Load(reader);
                var type = (string)obj.Property(nameof(TemplateVariable.Type));
                var listSourceXml = (string)obj.Property("ListSourceXml");
                variable.setTypeAndSource(type, listSourceXml);
                // Type is removed before Populate so the already resolved value is not overwritten
                // by the raw string.
                obj.Remove(nameof(TemplateVariable.Type));
                serializer.Populate(obj.CreateReader(), variable);
                return variable;
            }

            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter writer, TemplateVariable value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}

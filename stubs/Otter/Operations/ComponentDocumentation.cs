// Replaces the SDK's component documentation and metadata attributes (Inedo.Documentation Tag,
// Example, Note, EditorField, ExtendedRichDescription; Privobex.Extensibility Output,
// VariableFunctionParameter, ConfigurationKey, IgnoreConfigurationDrift).
using System;

namespace Inedo.Documentation
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class TagAttribute : Attribute
    {
        public TagAttribute(string tag) => this.Tag = tag;
        public string Tag { get; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ExampleAttribute : Attribute
    {
        public ExampleAttribute(string example) => this.Example = example;
        public string Example { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true, Inherited = false)]
    public sealed class NoteAttribute : Attribute
    {
        public NoteAttribute(string text) => this.Text = text;
        public string Text { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class EditorFieldAttribute : Attribute
    {
        public string HelpText { get; set; }
        public Privobex.Web.FieldEditMode EditMode { get; set; }
    }

    /// <summary>A short and an optional long description of a configured component.</summary>
    public sealed class ExtendedRichDescription
    {
        public ExtendedRichDescription(RichDescription shortDescription, RichDescription longDescription = null)
        {
            this.ShortDescription = shortDescription ?? throw new ArgumentNullException(nameof(shortDescription));
            this.LongDescription = longDescription ?? new RichDescription();
        }

        public RichDescription ShortDescription { get; }
        public RichDescription LongDescription { get; }
        public override string ToString() => (this.ShortDescription + " " + this.LongDescription).Trim();
    }
}

namespace Privobex.Extensibility
{
    /// <summary>Marks an operation property whose value is written back to a variable.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OutputAttribute : Attribute
    {
    }

    /// <summary>The position of a variable function argument.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class VariableFunctionParameterAttribute : Attribute
    {
        public VariableFunctionParameterAttribute(int index) => this.Index = index;
        public int Index { get; }
        public bool Optional { get; set; }
    }

    /// <summary>The property that tells configurations of one type apart.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ConfigurationKeyAttribute : Attribute
    {
    }

    /// <summary>A configuration property that is stored but not compared.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IgnoreConfigurationDriftAttribute : Attribute
    {
    }
}

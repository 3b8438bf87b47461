using System;

namespace Privobex.Web
{
    /// <summary>
    /// Names the ISuggestionProvider whose values the editor offers for this property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class SuggestableValueAttribute : Attribute
    {
        public SuggestableValueAttribute(Type suggestionProviderType) => this.SuggestionProviderType = suggestionProviderType;
        public Type SuggestionProviderType { get; }
    }

    /// <summary>
    /// Text the editor shows in an empty field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class PlaceholderTextAttribute : Attribute
    {
        public PlaceholderTextAttribute(string text) => this.Text = text;
        public string Text { get; }
    }
}

namespace Privobex.Web
{
    public enum FieldEditMode
    {
        Normal,
        Multiline,
        Password
    }

    /// <summary>
    /// How the editor shows a text property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class FieldEditModeAttribute : Attribute
    {
        public FieldEditModeAttribute(FieldEditMode mode) => this.Mode = mode;
        public FieldEditMode Mode { get; }
    }
}

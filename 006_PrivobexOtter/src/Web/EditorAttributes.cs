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

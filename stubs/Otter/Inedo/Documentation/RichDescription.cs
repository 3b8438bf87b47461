// Replaces the SDK's rich descriptions (Inedo.Documentation.RichDescription, UnprocessedText): a description made of text parts.
using System.Collections.Generic;
using System.Linq;

namespace Inedo.Documentation
{
    /// <summary>
    /// A short description of a component, made of parts shown one after another.
    /// </summary>
    public partial class RichDescription
    {
        public RichDescription(params object[] contents) => this.Contents = (contents ?? new object[0]).Where(c => c != null).ToList();

        public IReadOnlyList<object> Contents { get; }

        public override string ToString() => string.Concat(this.Contents);
    }

    /// <summary>
    /// Text shown as given.
    /// </summary>
    public partial class UnprocessedText
    {
        public UnprocessedText(string text) => this.Text = text;

        public string Text { get; }

        public override string ToString() => this.Text ?? string.Empty;
    }
}

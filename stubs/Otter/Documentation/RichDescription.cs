// Stand-in for the SDK's rich descriptions (Inedo.Documentation RichDescription, Hilite,
// ListHilite): text made of plain and highlighted parts.
using System.Collections.Generic;
using System.Linq;

namespace Inedo.Documentation
{
    public partial class RichDescription
    {
        private readonly List<object> content = new List<object>();

        public RichDescription(params object[] content) => this.AppendContent(content);

        public IReadOnlyList<object> Content => this.content;

        public void AppendContent(params object[] content)
        {
            if (content != null)
                this.content.AddRange(content.Where(c => c != null));
        }

        public override string ToString() => string.Concat(this.content);
    }

    /// <summary>Text shown highlighted.</summary>
    public class Hilite
    {
        public Hilite(string text) => this.Text = text ?? string.Empty;
        public string Text { get; }
        public override string ToString() => this.Text;
    }

    /// <summary>A list of values shown highlighted, joined with commas.</summary>
    public sealed class ListHilite : Hilite
    {
        public ListHilite(params string[] items) : this((IEnumerable<string>)items)
        {
        }
        public ListHilite(IEnumerable<string> items) : base(string.Join(", ", items ?? Enumerable.Empty<string>()))
        {
            this.Items = (items ?? Enumerable.Empty<string>()).ToList().AsReadOnly();
        }

        public IReadOnlyList<string> Items { get; }
    }
}

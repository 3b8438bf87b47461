// Stand-in for the SDK's rich description parts used by Otter's rafts and jobs (Inedo.Documentation
// RichDescription.AppendContent, Hilite, ListHilite): highlighted text within a description.
using System.Collections.Generic;
using System.Linq;

namespace Inedo.Documentation
{
    public partial class RichDescription
    {
        public void AppendContent(params object[] content)
        {
            if (content != null)
                ((List<object>)this.Contents).AddRange(content.Where(c => c != null));
        }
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

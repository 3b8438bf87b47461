using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace Privobex.Web.Controls
{
    /// <summary>
    /// A typed view of a control's children: reads the children of type T, adds to the owner.
    /// </summary>
    public sealed class ControlCollectionWrapper<T> : IEnumerable<T> where T : Control
    {
        private readonly Control owner;

        public ControlCollectionWrapper(Control owner)
        {
            this.owner = owner ?? throw new ArgumentNullException(nameof(owner));
        }

        public int Count => this.owner.Controls.OfType<T>().Count();
        public void Add(T item) => this.owner.Controls.Add(item);
        public void Clear() => this.owner.Controls.Clear();

        public IEnumerator<T> GetEnumerator() => this.owner.Controls.OfType<T>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}

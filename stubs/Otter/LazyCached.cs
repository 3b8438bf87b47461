// Replaces the SDK's LazyCached<T>: a lazily loaded value that can be invalidated and reloaded.
using System;

namespace Privobex
{
    /// <summary>
    /// Loads the value on first use and keeps it until <see cref="Invalidate"/> is called; the next
    /// read then loads it again. A failed load is not cached.
    /// </summary>
    public sealed class LazyCached<T>
    {
        private readonly Func<T> load;
        private readonly object syncLock = new();
        private volatile Box current;

        public LazyCached(Func<T> load) => this.load = load ?? throw new ArgumentNullException(nameof(load));

        public T Value
        {
            get
            {
                var box = this.current;
                if (box != null)
                    return box.Value;

                lock (this.syncLock)
                {
                    box = this.current;
                    if (box == null)
                        this.current = box = new Box(this.load());
                    return box.Value;
                }
            }
        }

        public void Invalidate() => this.current = null;

        private sealed class Box
        {
            public Box(T value) => this.Value = value;
            public T Value { get; }
        }
    }
}

// Replaces the SDK's LazyDisposableAsync<T>: a value made once, disposed with its owner. Its
// callers read only Value, so the async factory they also pass is not used.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Privobex
{
    public sealed class LazyDisposableAsync<T> : IDisposable where T : class, IDisposable
    {
        private readonly Func<T> create;
        private readonly SemaphoreSlim sync = new SemaphoreSlim(1, 1);
        private T value;
        private bool disposed;

        public LazyDisposableAsync(Func<T> create, Func<Task<T>> createAsync)
        {
            this.create = create ?? throw new ArgumentNullException(nameof(create));
        }

        public bool IsValueCreated => this.value != null;

        public T Value
        {
            get
            {
                this.sync.Wait();
                try
                {
                    if (this.disposed)
                        throw new ObjectDisposedException(nameof(LazyDisposableAsync<T>));
                    return this.value ??= this.create();
                }
                finally
                {
                    this.sync.Release();
                }
            }
        }

        public void Dispose()
        {
            this.sync.Wait();
            try
            {
                this.value?.Dispose();
                this.value = null;
                this.disposed = true;
            }
            finally
            {
                this.sync.Release();
            }
        }
    }
}

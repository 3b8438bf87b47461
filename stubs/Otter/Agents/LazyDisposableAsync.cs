// Replaces the SDK's LazyDisposableAsync<T>: a value made once by a sync or an async factory,
// disposed with its owner.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Privobex
{
    public sealed class LazyDisposableAsync<T> : IDisposable where T : class, IDisposable
    {
        private readonly Func<T> create;
        private readonly Func<Task<T>> createAsync;
        private readonly SemaphoreSlim sync = new SemaphoreSlim(1, 1);
        private T value;
        private bool disposed;

        public LazyDisposableAsync(Func<T> create, Func<Task<T>> createAsync)
        {
            this.create = create ?? throw new ArgumentNullException(nameof(create));
            this.createAsync = createAsync ?? throw new ArgumentNullException(nameof(createAsync));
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

        public async Task<T> GetValueAsync()
        {
            await this.sync.WaitAsync().ConfigureAwait(false);
            try
            {
                if (this.disposed)
                    throw new ObjectDisposedException(nameof(LazyDisposableAsync<T>));
                return this.value ??= await this.createAsync().ConfigureAwait(false);
            }
            finally
            {
                this.sync.Release();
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

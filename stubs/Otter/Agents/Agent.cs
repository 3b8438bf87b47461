// Replaces the SDK's agent base members (Privobex.Extensibility.Agents.Agent): description,
// service lookup (sync falls back from async and back) and disposal.
using System;
using System.Threading.Tasks;
using Inedo.Documentation;

namespace Privobex.Extensibility.Agents
{
    public abstract partial class Agent : IDisposable
    {
        public abstract RichDescription GetDescription();

        public T GetService<T>() where T : class => (T)this.GetAgentServiceInternal(typeof(T));
        public async Task<T> GetServiceAsync<T>() where T : class => (T)await this.GetAgentServiceInternalAsync(typeof(T)).ConfigureAwait(false);

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract object GetAgentServiceInternal(Type service);
        protected virtual Task<object> GetAgentServiceInternalAsync(Type service) => Task.FromResult(this.GetAgentServiceInternal(service));
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

/*
 * Groups several client resources under one name so a manager can include them together. It
 * renders nothing itself, so only its dependencies produce output, and its name serves as its key.
 */
using Privobex.Web.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace Privobex.Web.ClientResources
{
    /// <summary>
    /// Re-implements IClientResource explicitly so the manager sees the aggregate's name as its
    /// key, not the base class's ResourceUrl.
    /// </summary>
    public sealed class AggregateResource : ClientResource, IClientResource
    {
        private IEnumerable<IClientResource> dependencies;
        private string keyName;

        public AggregateResource(string keyName, params IClientResource[] resources)
            : this(keyName, (IEnumerable<IClientResource>)resources)
        {
        }
        public AggregateResource(string keyName, IEnumerable<IClientResource> resources)
        {
            if (keyName == null)
                throw new ArgumentNullException("keyName");
            if (resources == null)
                throw new ArgumentNullException("resources");

            this.keyName = keyName;
            // The sequence is kept as given rather than copied, so a lazy sequence is enumerated
            // again on every GetDependencies call.
            this.dependencies = resources;
        }

        /// <summary>
        /// Gets the list of resources in the aggregate
        /// </summary>
        public IEnumerable<IClientResource> Resources
        {
            // Returns a fresh list on each read, so callers cannot change the stored sequence
            // through it.
            get { return this.dependencies.ToList(); }
        }

        /// <summary>
        /// Gets the aggregate resource's name
        /// </summary>
        public string Name
        {
            get { return this.keyName; }
        }

        IEnumerable<IClientResource> IClientResource.GetDependencies(IClientResourceManager resourceManager)
        {
            return this.dependencies;
        }
        string IClientResource.GetKey(IClientResourceManager resourceManager)
        {
            return this.keyName;
        }

        void IClientResource.Render(HtmlTextWriter writer, IClientResourceManager resourceManager)
        {
            // nop
        }
    }
}

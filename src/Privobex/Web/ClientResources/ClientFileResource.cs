using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace Privobex.Web.ClientResources
{
    /// <summary>
    /// A client file resource: a path on the site, or a file embedded in an assembly (see the
    /// other part in ClientResource.cs).
    /// </summary>
    public partial class ClientResource : IClientResource
    {
        /// <summary>
        /// Constructs a new ClientResource instance
        /// </summary>
        protected ClientResource()
        {
            this.Dependencies = new List<IClientResource>();
        }

        /// <summary>
        /// Gets or sets the path to the file resource
        /// </summary>
        public string ResourcePath { get; set; }
        /// <summary>
        /// Gets a list of dependencies. Be sure to add them here; do not use field initializers or code in the
        /// constructor as it might not run in the correct order.
        /// </summary>
        public IList<IClientResource> Dependencies { get; private set; }

        public override string ToString()
        {
            return this.ResourcePath;
        }
        public override int GetHashCode()
        {
            // A null path hashes like an empty string.
            return (this.ResourcePath ?? "").GetHashCode();
        }
        public override bool Equals(object obj)
        {
            var otherResource = obj as ClientResource;
            if (otherResource == null)
                return false;

            return this.ResourcePath == otherResource.ResourcePath && this.assemblyName == otherResource.assemblyName;
        }

        string IClientResource.GetKey(IClientResourceManager resourceManager)
        {
            return this.ResourceUrl;
        }
        IEnumerable<IClientResource> IClientResource.GetDependencies(IClientResourceManager resourceManager)
        {
            // A read-only snapshot, so changes made during a walk do not affect it.
            return this.Dependencies.ToList().AsReadOnly();
        }
        void IClientResource.Render(HtmlTextWriter writer, IClientResourceManager resourceManager)
        {
            this.WriteHtml(writer, (ClientResourceManager)resourceManager);
        }
    }
}

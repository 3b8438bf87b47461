using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace Privobex.Web.ClientResources
{
    /// <summary>
    /// Collects resources for one page, writing each key once with dependencies before dependents.
    /// </summary>
    public sealed class ClientResourceManager : IClientResourceManager
    {
        private static readonly string PrivobexLibCRVersion = typeof(ClientResourceManager).Assembly.GetName().Version.ToString();

        /// <summary>
        /// Insertion order is output order; keys differing only in case count as the same resource.
        /// </summary>
        private Dictionary<string, IClientResource> resources = new Dictionary<string, IClientResource>(StringComparer.OrdinalIgnoreCase);

        private Dictionary<string, string> aggregatedResources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, List<string>> aggregatedStyleSheets = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, List<string>> aggregatedJavaScripts = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Static and shared by all managers, so registering the same aggregate name twice throws.
        /// </summary>
        private static readonly Dictionary<string, string> aggregateHandlers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static void RegisterAggregateHandler(AggregateResource aggregateResource, string aggregateResourceUrl)
        {
            aggregateHandlers.Add(aggregateResource.Name, aggregateResourceUrl);
        }

        /// <summary>
        /// Creates a new Client Resource Manager instance
        /// </summary>
        public ClientResourceManager()
        {
            this.BaseResourceUrl = "/resources/";
            this.QueryStringToAppend = "?" + PrivobexLib.ApplicationVersion;
        }
        /// <summary>
        /// Creates a manager whose resources live under the given base URL; mapDiskPath turns a
        /// resource URL into a path on disk, where a file overrides the embedded one.
        /// </summary>
        public ClientResourceManager(string baseResourceUrl, Func<string, string> mapDiskPath)
            : this()
        {
            this.BaseResourceUrl = (baseResourceUrl ?? string.Empty).TrimEnd('/') + "/";
            this.MapDiskPath = mapDiskPath;
        }

        /// <summary>
        /// Gets the delegate that maps a resource URL to a disk path, or null for none.
        /// </summary>
        public Func<string, string> MapDiskPath { get; }

        /// <summary>
        /// Gets or sets the URL used to build relative URLs.
        /// </summary>
        public string BaseResourceUrl { get; set; }
        /// <summary>
        /// Gets or sets the string used in the query string of resource URLs; typically a version string.
        /// </summary>
        public string QueryStringToAppend { get; set; }
        /// <summary>
        /// Adds the specified script to the page.
        /// </summary>
        /// <param name="resource">Script to add.</param>
        public void IncludeClientResource(IClientResource resource)
        {
            // A null resource gives a null key and is rejected with ArgumentNullException in the
            // overload.
            this.IncludeClientResource(resource, resource?.GetKey(this), null);
        }
        private void IncludeClientResource(IClientResource resource, string resourceKey, string currentAggregateKey)
        {
            if (resource == null)
                throw new ArgumentNullException("resource");

            // Already included keys end the walk here, which also drops later duplicates silently.
            if (this.resources.ContainsKey(resourceKey))
                return;

            // Only the outermost registered aggregate sets the bundle; nested aggregates join the
            // one already active.
            if (resource is AggregateResource && currentAggregateKey == null && aggregateHandlers.ContainsKey(resourceKey))
                currentAggregateKey = resourceKey;

            // Dependencies are included first, so they get earlier dictionary positions and render
            // before this resource.
            foreach (var dependency in resource.GetDependencies(this))
            {
                if (dependency == null)
                    throw new InvalidOperationException($"{resourceKey} has a null dependency; make sure to set as a property, not field.");

                var dependencyResourceKey = dependency.GetKey(this);

                if (currentAggregateKey != null)
                {
                    var existingAggregationKey = this.aggregatedResources.GetValueOrDefault(dependencyResourceKey);

                    // A resource can belong to one bundle only; claiming it for a second bundle
                    // throws.
                    if (existingAggregationKey != null && !string.Equals(existingAggregationKey, currentAggregateKey, StringComparison.OrdinalIgnoreCase))
                        throw new InvalidOperationException($"{dependencyResourceKey} was already aggregated in {existingAggregationKey} and cannot be aggregated separately in {currentAggregateKey}; make sure to incluse {currentAggregateKey}; in {existingAggregationKey}");

                    if (existingAggregationKey == null)
                        this.aggregatedResources[dependencyResourceKey] = currentAggregateKey;

                    // Lists are filed by the type of the parent resource, not the dependency, and
                    // the aggregate itself falls in neither list.
                    if (resource is JavaScriptResource)
                    {
                        if (!this.aggregatedJavaScripts.ContainsKey(currentAggregateKey))
                            this.aggregatedJavaScripts[currentAggregateKey] = new List<string>();
                        this.aggregatedJavaScripts[currentAggregateKey].Add(dependencyResourceKey);
                    }
                    else if (resource is StylesheetResource)
                    {
                        if (!this.aggregatedStyleSheets.ContainsKey(currentAggregateKey))
                            this.aggregatedStyleSheets[currentAggregateKey] = new List<string>();
                        this.aggregatedStyleSheets[currentAggregateKey].Add(dependencyResourceKey);
                    }
                }

                this.IncludeClientResource(dependency, dependencyResourceKey, currentAggregateKey);
            }

            // Added after its dependencies; a dependency cycle is not caught and recurses without
            // end.
            this.resources.Add(resourceKey, resource);
        }
        /// <summary>
        /// Resolves the resource path if it is app-relative.
        /// </summary>
        /// <param name="resourcePath">Resource path to resolve.</param>
        /// <returns>Resource path with the base URL applied if necessary.</returns>
        public string ResolveResourcePath(string resourcePath)
        {
            if (string.IsNullOrEmpty(resourcePath))
                throw new ArgumentNullException("resourcePath");

            // Paths without a leading slash are treated as relative to BaseResourceUrl.
            if (!resourcePath.StartsWith("/"))
                resourcePath = this.BaseResourceUrl + resourcePath;

            // The result is already attribute-encoded; callers that encode again double-encode it.
            return HttpUtility.HtmlAttributeEncode(resourcePath + this.QueryStringToAppend);
        }
        /// <summary>
        /// Writes all the managed scripts to the specified writer.
        /// </summary>
        /// <param name="writer">Writer to use.</param>
        public void WriteHtml(HtmlTextWriter writer)
        {
            // Begin and end comments are written when the bundle key changes between neighbours in
            // output order.
            string aggregation = null;
            foreach (var resource in this.resources)
            {
                var resourceAggregate = this.aggregatedResources.GetValueOrDefault(resource.Key);
                if (resourceAggregate != aggregation)
                {
                    if (aggregation != null)
                        writer.WriteLine($"<!-- End Aggregate {aggregation} -->");
                    aggregation = resourceAggregate;
                    if (aggregation != null)
                        writer.WriteLine($"<!-- Begin Aggregate {resourceAggregate} -->");
                }

                resource.Value.Render(writer, this);
            }
        }
    }
}

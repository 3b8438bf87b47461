/*
 * Turns a flat list of environments into a tree by parent ID. Every node is built once at
 * construction and indexed by environment ID for lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Privobex.Otter.Data;
using Privobex.Otter.Data.Tables;

namespace Privobex.Otter.Environments
{
    public sealed class EnvironmentTree
    {
        private ILookup<int, Environments_Extended> environmentsByParent;
        private Dictionary<int, EnvironmentTreeNode> nodesByEnvironmentId = new Dictionary<int, EnvironmentTreeNode>();

        public EnvironmentTree(IList<Environments_Extended> environments)
        {
            // Environments without a parent fall under key 0, which the root node queries for its
            // children.
            this.environmentsByParent = environments.ToLookup(e => e.Parent_Environment_Id.GetValueOrDefault());

            this.Root = this.BuildTreeNodeRecursive();
        }

        public static EnvironmentTree Create() => new EnvironmentTree(Privobex.Otter.Data.DB.Environments_GetEnvironments());

        public EnvironmentTreeNode Root { get; }

        public EnvironmentTreeNode TryGetNode(Environments_Extended environment)
        {
            if (environment == null)
                return null;

            return this.TryGetNode(environment.Environment_Id);
        }
        public EnvironmentTreeNode TryGetNode(int environmentId)
        {
            return this.nodesByEnvironmentId.GetValueOrDefault(environmentId);
        }

        /// <summary>
        /// Called with no arguments, it builds the root, whose Environment is null and whose depth
        /// is 0. Each child is built at depth+1 before its parent node. Only environments reachable
        /// from the root are indexed, and Add throws if an ID appears twice.
        /// </summary>
        private EnvironmentTreeNode BuildTreeNodeRecursive(Environments_Extended environment = null, int depth = 0)
        {
            var node = new EnvironmentTreeNode(
                environment,
                this.environmentsByParent[environment?.Environment_Id ?? 0].Select(e => this.BuildTreeNodeRecursive(e, depth + 1)).ToArray(),
                depth
            );
            if (environment != null)
            {
                nodesByEnvironmentId.Add(environment.Environment_Id, node);
            }
            return node;
        }
    }
}

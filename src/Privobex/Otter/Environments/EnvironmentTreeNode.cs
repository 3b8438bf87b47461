/*
 * Holds one environment of the tree together with its depth and children. The root holds a null
 * environment, and Children is a read-only wrapper over the list passed in.
 */
using System.Collections.Generic;
using Privobex.Otter.Data.Tables;

namespace Privobex.Otter.Environments
{
    public sealed class EnvironmentTreeNode
    {
        public EnvironmentTreeNode(Environments_Extended environment, IList<EnvironmentTreeNode> children, int depth)
        {
            this.Environment = environment;
            this.Children = new System.Collections.ObjectModel.ReadOnlyCollection<EnvironmentTreeNode>(children);
            this.Depth = depth;
        }

        public Environments_Extended Environment { get; }
        public int Depth { get; }
        public IList<EnvironmentTreeNode> Children { get; }
    }
}

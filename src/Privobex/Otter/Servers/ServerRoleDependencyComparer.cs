using Privobex.Otter.Data.Tables;
using System.Collections.Generic;

namespace Privobex.Otter.Servers
{
    /// <summary>
    /// Compares server role dependencies by the role they depend on.
    /// </summary>
    public sealed class ServerRoleDependencyComparer : IEqualityComparer<ServerRoleDependencies_Extended>
    {
        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="x">Source object.</param>
        /// <param name="y">Target object.</param>
        /// <returns>True if the objects are equal; otherwise false.</returns>
        public bool Equals(ServerRoleDependencies_Extended x, ServerRoleDependencies_Extended y)
            => x?.DependsOn_ServerRole_Id == y?.DependsOn_ServerRole_Id;

        /// <summary>
        /// Returns a hash code for the specified object.
        /// </summary>
        /// <param name="obj">Source object.</param>
        /// <returns>Hash code for compared value.</returns>
        public int GetHashCode(ServerRoleDependencies_Extended obj)
            => obj?.DependsOn_ServerRole_Id.GetHashCode() ?? 0;
    }
}

using System;
using System.Collections.Immutable;
using Privobex.Extensibility;
using Privobex.Extensibility.RaftRepositories;
using Privobex.Otter.Data;
using Privobex.Otter.Data.Tables;

namespace Privobex.Otter.Rafts
{
    /// <summary>
    /// Identifies a raft by Id, or by name if it cannnot yet be saved to the database.
    /// </summary>
    public readonly struct RaftId : IEquatable<RaftId>
    {
        /// <summary>
        /// Whole-table snapshots, rebuilt from the database on a miss and dropped by
        /// InvalidateCache. Being immutable, a snapshot is only ever replaced whole, never edited.
        /// </summary>
        private static ImmutableDictionary<string, int> idLookup;
        private static ImmutableSortedDictionary<int, string> nameLookup;

        private readonly int id;
        private readonly string name;

        /// <summary>
        /// Initializes a new instance of the <see cref="RaftId"/> struct.
        /// </summary>
        /// <param name="id">The raft identifier in the database.</param>
        public RaftId(int id)
        {
            this.id = id;
            this.name = null;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="RaftId"/> struct.
        /// </summary>
        /// <param name="name">Name of the raft.</param>
        public RaftId(string name)
        {
            this.name = name;
            this.id = 0;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="RaftId"/> struct.
        /// </summary>
        /// <param name="id">The raft identifier in the database.</param>
        /// <param name="name">Name of the raft.</param>
        public RaftId(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        /// <summary>
        /// Zero means no known id, so it converts to null. Reading Id may query the database to
        /// resolve a name.
        /// </summary>
        public static implicit operator int?(RaftId id) => AH.NullIf(id.Id, 0);
        public static implicit operator string(RaftId id) => id.Name;

        public static RaftId DefaultRaftId => new RaftId(RaftRepository2.DefaultName);

        /// <summary>
        /// Raft identifier in the database.
        /// </summary>
        public int Id => this.id > 0 ? this.id : TryGetId(this.name) ?? 0;
        /// <summary>
        /// Name of the raft.
        /// </summary>
        public string Name => string.IsNullOrEmpty(this.name) ? TryGetName(this.id) : this.name;
        /// <summary>
        /// Gets whether this is a valid raft identifier.
        /// If TryGetId and TryGetName returns null, then the raft does not exist.
        /// </summary>
        public bool Valid => this.id != 0 || this.name != null;
        /// <summary>
        /// Indicates whether this instance refers to the default raft.
        /// </summary>
        public bool IsDefault => string.Equals(this.Name, RaftRepository2.DefaultName, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Attempts to get the raft identifier.
        /// </summary>
        /// <param name="name">Name of the raft.</param>
        /// <returns>The integer identifier of the raft, or null if it does not exist.</returns>
        public static int? TryGetId(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            // Reads the field once so a concurrent InvalidateCache cannot null it between the
            // check and the lookup.
            var lookup = idLookup;
            if (lookup != null && lookup.TryGetValue(name, out int id))
                return id;

            // Any miss reloads every raft, so a name absent from the database queries again on
            // each call. Names match case-insensitively, as in Equals.
            lookup = DB.Context.Default.Rafts_GetRafts().ToImmutableDictionary(r => r.Raft_Name, r => r.Raft_Id, StringComparer.OrdinalIgnoreCase);
            idLookup = lookup;
            if (!lookup.TryGetValue(name, out id))
                return null;

            return id;
        }
        /// <summary>
        /// Attempts to get the name of the raft.
        /// </summary>
        /// <param name="id">Raft identifier.</param>
        /// <returns>The name of the raft or null if it does not exist.</returns>
        public static string TryGetName(int id)
        {
            // Ids of zero or below mean "no id", matching the test in the Id property.
            if (id <= 0)
                return null;

            var lookup = nameLookup;
            if (lookup != null && lookup.TryGetValue(id, out string name))
                return name;

            lookup = DB.Context.Default.Rafts_GetRafts().ToImmutableSortedDictionary(r => r.Raft_Id, r => r.Raft_Name);
            nameLookup = lookup;
            if (!lookup.TryGetValue(id, out name))
                return null;

            return name;
        }
        /// <summary>
        /// Invalidates any cached raft information, typically because of an INSERT or UPDATE statement.
        /// </summary>
        public static void InvalidateCache()
        {
            nameLookup = null;
            idLookup = null;
        }

        public override string ToString() => this.Name;

        public bool Equals(RaftId other)
        {
            // Raw fields are compared without lookups, so a RaftId holding only an id and one
            // holding only the name of the same raft are not equal.
            if (this.id != 0 && this.id == other.id)
                return true;

            if (this.name != null && this.name.Equals(other.name, StringComparison.OrdinalIgnoreCase))
                return true;

            // Two instances with neither an id nor a name are equal to each other.
            return !this.Valid && !other.Valid;
        }
        public override bool Equals(object obj)
        {
            if (obj is RaftId id)
                return this.Equals(id);
            return false;
        }
        /// <summary>
        /// Equal values may share only the id or only the name, so no single field can feed the
        /// hash. A constant keeps equal values in the same bucket.
        /// </summary>
        public override int GetHashCode() => 0;
    }
}

/*
 * Identifies a raft item by raft, item type and item name. It is built from a raft item, from a
 * full "Raft::Type::Item" string or from a "Raft::Item" scoped string whose type is supplied
 * separately. ToString and ToScopedString turn it back into those two forms. Equality and ordering
 * compare the raft name and item name case-insensitively and the type by enum value, so ids built
 * by different routes for the same item compare equal.
 */
using System;
using System.Linq;
using Privobex.Extensibility.RaftRepositories;

namespace Privobex.Otter.Rafts
{
    public sealed class RaftItemId : IEquatable<RaftItemId>, IComparable<RaftItemId>
    {
        public RaftItemId(RaftId raftId, RaftItemType itemType, string itemName)
        {
            this.RaftId = raftId;
            this.ItemType = itemType;
            this.ItemName = itemName;
        }

        public RaftId RaftId { get; }
        public RaftItemType ItemType { get; }
        public string ItemName { get; }

        public static RaftItemId FromRaftItem(RaftItem2 item, RaftId raftId) => new RaftItemId(raftId, item.ItemType, item.ItemName);

        public static RaftItemId TryParse(string fullItemId)
        {
            if (string.IsNullOrEmpty(fullItemId))
                return null;

            // Empty entries are dropped, so "R::::OtterScript::Build" still yields three parts.
            var parts = fullItemId.Split(new[] { "::" }, StringSplitOptions.RemoveEmptyEntries);

            // remove repo name if it's there (legacy)
            if (parts.Length == 4)
            {
                // In the four-part form the second segment is discarded, e.g.
                // "R::X::OtterScript::Build" becomes "R::OtterScript::Build".
                var partsList = parts.ToList();
                partsList.RemoveAt(1);
                parts = partsList.ToArray();
            }

            if (parts.Length != 3)
                return null;
            // This overload matches the enum member name with exact casing and also accepts
            // numeric strings.
            if (!Enum.TryParse(parts[1], out RaftItemType type))
                return null;

            // The raft is stored by name only; its database id is looked up later through RaftId
            // when needed.
            return new RaftItemId(new RaftId(parts[0]), type, parts[2]);
        }
        /// <summary>
        /// Null, empty, wrong segment count or an unknown type all end in a FormatException here.
        /// </summary>
        public static RaftItemId Parse(string fullItemId) => TryParse(fullItemId) ?? throw new FormatException($"\"{fullItemId}\" is not a valid raft item identifier.");

        public static RaftItemId Parse(RaftItemType itemType, string scopedName) => TryParse(itemType, scopedName) ?? throw new FormatException($"\"{scopedName}\" is not a valid {itemType} identifier.");
        /// <summary>
        /// Attempts to parse a RaftItemId from a "Raft::Item" string or a "Item" string with an implied "Default" Raft.
        /// </summary>
        /// <param name="itemType">Type of item.</param>
        /// <param name="scopedName">The Raft scoped name.</param>
        /// <returns>The item identifier if one can be built or <see langword="null"/> if one could not be parsed.</returns>
        public static RaftItemId TryParse(RaftItemType itemType, string scopedName)
        {
            scopedName = scopedName?.Trim();

            if (string.IsNullOrWhiteSpace(scopedName))
                return null;

            RaftId raftId;
            string itemName;

            // Unlike the full form, empty segments are kept, so "::Build" gives an empty raft name
            // and "A::B::C" has three parts; both are rejected.
            string[] parts = scopedName.Split(new[] { "::" }, StringSplitOptions.None);

            if (parts.Length == 1)
            {
                // No Raft scope: use the default raft
                raftId = RaftId.DefaultRaftId;
                itemName = AH.NullIf(parts[0]?.Trim(), string.Empty);
            }
            else if (parts.Length == 2)
            {
                // Has Raft scope
                string raftName = AH.NullIf(parts[0]?.Trim(), string.Empty);
                // A scope separator with no raft name before it is invalid rather than meaning the
                // default raft.
                if (raftName == null)
                    return null;

                raftId = new RaftId(raftName);
                itemName = AH.NullIf(parts[1]?.Trim(), string.Empty);
            }
            else
            {
                // Too many colons: invalid
                return null;
            }

            // Rejects inputs such as "Raft::" whose item name is empty after trimming.
            if (itemName == null)
                return null;

            return new RaftItemId(raftId, itemType, itemName);
        }
        /// <summary>
        /// Returns this item's name, possibly scoped to the Raft unless it's the default raft.
        /// </summary>
        public string ToScopedString()
        {
            // Name can be null when the RaftId holds an id with no matching raft row. The
            // default-raft check ignores case, so "DEFAULT::x" prints as "x".
            if (string.IsNullOrEmpty(this.RaftId.Name) || this.RaftId.IsDefault)
                return this.ItemName;
            else
                return this.RaftId.Name + "::" + this.ItemName;
        }

        public override string ToString()
        {
            // Falls back to the default raft name so the output always has the three segments that
            // TryParse(string) expects.
            string raftName = this.RaftId.Name ?? RaftRepository2.DefaultName;
            return $"{raftName}::{this.ItemType}::{this.ItemName}";
        }

        /// <summary>
        /// Both operators go through the static Equals, so null operands never cause a dereference.
        /// </summary>
        public static bool operator ==(RaftItemId a, RaftItemId b) => Equals(a, b);
        public static bool operator !=(RaftItemId a, RaftItemId b) => !Equals(a, b);

        public static bool Equals(RaftItemId a, RaftItemId b)
        {
            // Raft name, item type and item name are compared, names case-insensitively.
            // GetHashCode uses the item name only, which equal ids share.
            if (ReferenceEquals(a, b))
                return true;
            else if (a is null || b is null)
                return false;
            else
                return a.ItemType == b.ItemType && string.Equals(a.ItemName, b.ItemName, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(a.RaftId.Name, b.RaftId.Name, StringComparison.OrdinalIgnoreCase);

        }
        public bool Equals(RaftItemId other) => Equals(this, other);
        public override bool Equals(object obj) => this.Equals(obj as RaftItemId);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(this.ItemName);

        public static int Compare(RaftItemId a, RaftItemId b)
        {
            if (ReferenceEquals(a, b))
                return 0;
            // Null sorts before any instance, and two nulls are caught by the reference check
            // above.
            if (a is null)
                return -1;
            if (b is null)
                return 1;

            // Sorting groups items by raft name first, then by the type's underlying enum value,
            // then by item name.
            int result = StringComparer.OrdinalIgnoreCase.Compare(a.RaftId.Name, b.RaftId.Name);
            if (result != 0)
                return result;

            result = a.ItemType.CompareTo(b.ItemType);
            if (result != 0)
                return result;

            return StringComparer.OrdinalIgnoreCase.Compare(a.ItemName, b.ItemName);
        }

        public int CompareTo(RaftItemId other) => Compare(this, other);
    }
}

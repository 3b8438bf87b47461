using Xunit;

namespace Privobex.Tests.Otter
{
    /// <summary>
    /// TEMP (otter): serializes the otter tests that change process-wide settings until the
    /// database fixture's collection is merged.
    /// </summary>
    [CollectionDefinition(Name)]
    public sealed class OtterDatabaseCollection
    {
        public const string Name = "Otter database";
    }
}

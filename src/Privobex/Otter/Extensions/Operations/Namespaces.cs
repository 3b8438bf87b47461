/*
 * Operation namespace names as constants; because they are const, each value is copied into every
 * referencing call site at compile time, so changing one needs a rebuild of that code.
 */
namespace Privobex.Otter.Extensions.Operations
{
    internal static class Namespaces
    {
        public const string DotNet = "DotNet";
        public const string Files = "Files";
        public const string IIS = "IIS";
        public const string Otter = "Otter";
        public const string PowerShell = "PowerShell";
        public const string ProGet = "ProGet";
        public const string Network = "Network";
        public const string Windows = "Windows";
    }
}

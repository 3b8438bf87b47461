// TEMP (otter): minimal copy of the SDK's Privobex.IO.PathEx until the agents branch is merged.
namespace Privobex.IO
{
    public static partial class PathEx
    {
        public static string Combine(params string[] paths) => System.IO.Path.Combine(paths);
    }
}

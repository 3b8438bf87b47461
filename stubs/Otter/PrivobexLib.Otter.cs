// Members of the SDK's library class (InedoLib/PrivobexLib) that 006 calls.
using System.Threading.Tasks;

namespace Privobex
{
    public static partial class PrivobexLib
    {
        public static T[] EmptyArray<T>() => System.Array.Empty<T>();
        public static Task NullTask => Task.FromResult<object>(null);
    }
}

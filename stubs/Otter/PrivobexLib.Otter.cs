// Members of the SDK's library class (InedoLib/PrivobexLib) that 006 calls.
using System.Threading.Tasks;

namespace Privobex
{
    public static partial class PrivobexLib
    {
        public static T[] EmptyArray<T>() => EmptyArrayHolder<T>.Instance;
        public static Task NullTask => Task.FromResult<object>(null);

        private static class EmptyArrayHolder<T>
        {
            public static readonly T[] Instance = new T[0];
        }
    }
}

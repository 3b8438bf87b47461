// Replaces the outside SDK library's reflection helpers (PrivobexLib.Util.Reflection), forwarding
// to the project's AhReflection.
using System.Reflection;

namespace Privobex
{
    public static partial class PrivobexLib
    {
        public static partial class Util
        {
            public static partial class Reflection
            {
                public static T GetCustomAttribute<T>(ICustomAttributeProvider member) where T : System.Attribute => AhReflection.GetCustomAttribute<T>(member);
            }
        }
    }
}

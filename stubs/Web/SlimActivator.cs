// Stand-in for the outside SDK library's SlimActivator, as the web framework calls it.
using System;

namespace Privobex
{
    public static partial class SlimActivator
    {
        public static object CreateInstance(Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            return Activator.CreateInstance(type, true);
        }
        public static T CreateInstance<T>() => (T)CreateInstance(typeof(T));
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Privobex
{
    /// <summary>
    /// Reflection helpers that validate their arguments and return empty results rather than null
    /// where noted.
    /// </summary>
    public static class AhReflection
    {
        /// <summary>
        /// Gets the arguments for a generic type or interface from the specified ancestor.
        /// </summary>
        /// <param name="type">Type to check.</param>
        /// <param name="genericTypeDefinition">Generic type to look for, for example, typeof(IEnumerable&lt;&gt;).</param>
        /// <returns>The generic type parameters for the ancestor, or an empty array if it does not derive from the class/interface or if
        /// no generic parameterization was found.</returns>
        public static Type[] GetGenericArgumentsFromAncestor(Type type, Type genericTypeDefinition)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            if (genericTypeDefinition == null)
                throw new ArgumentNullException("genericTypeDefinition");
            if (!genericTypeDefinition.IsGenericTypeDefinition)
                throw new ArgumentException("Not a generic type definition.", "genericTypeDefinition");

            // Interfaces are searched via GetInterfaces, which includes inherited ones; classes
            // need a walk up the base chain.
            if (genericTypeDefinition.IsInterface)
            {
                // If several closings of the same interface exist, the first returned by
                // GetInterfaces wins, and that order is not guaranteed.
                return type.GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == genericTypeDefinition)
                .Select(i => i.GetGenericArguments())
                .FirstOrDefault() ?? Type.EmptyTypes;
            }
            else
            {
                // Starts with the type itself, so a type that is the generic closing matches
                // immediately.
                do
                {
                    if (type.IsGenericType && type.GetGenericTypeDefinition() == genericTypeDefinition)
                        return type.GetGenericArguments();

                    type = type.BaseType;
                } while (type != null);

                return Type.EmptyTypes;
            }
        }

        /// <summary>
        /// Checks if a type implements the specified interface. If the interface is a generic type definition and not closed in the given type,
        /// true is returned if the type implements an interface that reduces to the generic definition.
        /// </summary>
        /// <param name="toCheck">The type to check whether it implements a given interface.</param>
        /// <param name="iface">A type representing an interface. If this is a generic type definition, generic type arguments are ignored.</param>
        /// <returns>True if the type implements the interface; otherwise false.</returns>
        public static bool ImplementsInterface(Type toCheck, Type iface)
        {
            if (toCheck == null)
                throw new ArgumentNullException("toCheck");
            if (iface == null)
                throw new ArgumentNullException("iface");
            if (!iface.IsInterface)
                throw new ArgumentException("The type is not an interface", "iface");

            // Closed or non-generic interfaces can use ordinary assignability.
            if (!iface.IsGenericTypeDefinition)
            {
                // if iface is not a generic type definition, we can just use IsAssignableFrom
                return iface.IsAssignableFrom(toCheck);
            }

            // An open definition cannot be tested with IsAssignableFrom, so implemented interfaces
            // are matched by definition.
            foreach (Type xface in toCheck.GetInterfaces())
            {
                if (xface.IsGenericType && xface.GetGenericTypeDefinition() == iface)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gets a custom attribute on the specified type.
        /// </summary>
        /// <typeparam name="T">Type of attribute to retrieve.</typeparam>
        /// <param name="member">Type, method, or property to retrieve a custom attribute from.</param>
        /// <returns>Instance of the specified attribute, or null if the attribute was not found.</returns>
        public static T GetCustomAttribute<T>(ICustomAttributeProvider member) where T : Attribute
        {
            if (member == null)
                throw new ArgumentNullException("member");

            // Returns null when no attribute exists; with several, the first returned wins.
            return GetCustomAttributes<T>(member).FirstOrDefault();
        }

        /// <summary>
        /// Gets the custom attributes of the specified type.
        /// </summary>
        /// <typeparam name="T">Type of attribute to retrieve.</typeparam>
        /// <param name="member">Type, method, or property to retrieve custom attributes from.</param>
        /// <returns>Instances of the specified attribute.</returns>
        public static IEnumerable<T> GetCustomAttributes<T>(ICustomAttributeProvider member) where T : Attribute
        {
            if (member == null)
                throw new ArgumentNullException("member");

            // Inherited attributes are included because inherit is true.
            return member.GetCustomAttributes(typeof(T), true).Cast<T>();
        }

        /// <summary>
        /// Gets the base type hierarchy for the specified type.
        /// </summary>
        /// <param name="type">Type for which to return the base type hierarchy.</param>
        /// <returns>Base type hierarchy for the specified type.</returns>
        public static IEnumerable<Type> GetBaseTypes(Type type)
        {
            // Because this is an iterator, the null check runs only when enumeration starts, not
            // at the call.
            if (type == null)
                throw new ArgumentNullException("type");

            var currentType = type;
            // The sequence includes the type itself and ends with object for classes.
            while (currentType != null)
            {
                yield return currentType;
                currentType = currentType.BaseType;
            }
        }

        /// <summary>
        /// Gets a method info instance from the specified open or closed type. The method name and argument types must match.
        /// </summary>
        /// <param name="type">Type to retrieve method info from. Can be closed or unclosed generic type.</param>
        /// <param name="methodName">Name of the method to retrieve.</param>
        /// <param name="argTypes">Argument types, where open generic parameters are null.</param>
        /// <returns>Runtime method instance on the closed type that matches signature. If a generic type of method argument is open in the
        /// specified type, null is used as the arg type.</returns>
        public static MethodInfo GetMethodWithSignature(Type type, string methodName, IEnumerable<Type> argTypes)
       {
            if (type == null)
                throw new ArgumentNullException("type");
            if (string.IsNullOrEmpty(methodName))
                throw new ArgumentNullException("methodName");
            if (argTypes == null)
                throw new ArgumentNullException("argTypes");

            // Materialised once so the closure below does not re-enumerate the input per method.
            var paramTypes = argTypes.ToList();
            Func<ParameterInfo[], bool> areParamsCompatible = ps =>
            {
                // Safe to index ps by i because only methods with the same parameter count reach
                // this check.
                for (int i = 0; i < paramTypes.Count; i++)
                {
                    if (paramTypes[i] != null)
                    {
                        // check normally
                        if (!ps[i].ParameterType.IsAssignableFrom(paramTypes[i]))
                            return false;
                    }
                    else
                    {
                        // the param type could be open generic, so it passes here
                        // if the param type is not a class and not a nullable type
                        if (!ps[i].ParameterType.IsClass && Nullable.GetUnderlyingType(ps[i].ParameterType) == null)
                            return false;
                    }
                }
                return true;
            };


            // Returns the first compatible overload in reflection order, including non-public and
            // static ones, or null when none fit.
            var method = (from m in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Where(m => m.Name == methodName)
                          let paramInfo = m.GetParameters()
                          where paramInfo.Length == paramTypes.Count && areParamsCompatible(paramInfo)
                          select m).FirstOrDefault();

            return method;
        }
    }
}

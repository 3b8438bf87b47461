using System;

namespace Microsoft.CodeAnalysis
{
    //
    // Summary:
    //     Indicates that types and members are embedded from another assembly into the current
    //     assembly during compilation.
    internal sealed class EmbeddedAttribute : Attribute
    {
        public EmbeddedAttribute()
        {
        }
    }
}

namespace System.Runtime.CompilerServices
{
    //
    // Summary:
    //     Indicates that a method/property or all methods/properties in a type are making
    //     a read-only reference to an argument.
    internal sealed class IsReadOnlyAttribute : Attribute
    {
        public IsReadOnlyAttribute()
        {
        }
    }

    /// <summary>
    /// Indicates whether a particular byte, some bytes, or all bytes in a type signature represent
    /// the C# nullable annotations. If a single byte is applied, it applies to all bytes in the
    /// type signature. If an array is used, it is mapped to the type signature in depth-first order.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field
        | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property
        | AttributeTargets.ReturnValue,
        AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// Compiler-emitted flags for the annotated type signature: 0 means oblivious, 1 means not
        /// annotated, and 2 means annotated.
        /// </summary>
        public readonly byte[] NullableFlags;

        /// <summary>
        /// A single byte applies to every part of the type signature.
        /// </summary>
        public NullableAttribute(byte a) => NullableFlags = new byte[] { a };
        /// <summary>
        /// The array is stored without copying, so the caller's array is the attribute's data.
        /// </summary>
        public NullableAttribute(byte[] a) => NullableFlags = a;
    }

    /// <summary>
    /// Indicates that an entire assembly or a portion of code within an assembly uses C# nullable reference types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate
        | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct,
        AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// This is the default nullable flag for members in this context that carry no
        /// NullableAttribute of their own.
        /// </summary>
        public readonly byte Flag;

        public NullableContextAttribute(byte a) => Flag = a;
    }
}

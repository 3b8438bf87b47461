// Stand-in for the SDK's Inedo.Documentation.RequiredAttribute: the property must be given a value.
using System;

namespace Inedo.Documentation
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter, Inherited = true)]
    public sealed class RequiredAttribute : Attribute
    {
    }
}

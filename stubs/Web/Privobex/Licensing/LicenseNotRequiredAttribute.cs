// Stand-in for the outside SDK's attribute that marks a method or type as usable without a licence.
using System;

namespace Privobex.Licensing
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, Inherited = false)]
    public sealed class LicenseNotRequiredAttribute : Attribute
    {
    }
}

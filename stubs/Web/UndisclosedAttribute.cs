// Stand-in for the outside SDK's documentation attribute that hides a type or member from
// generated documentation; 004/005 name it with no using, so it sits in their namespace.
using System;

namespace Privobex.Web
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    internal sealed class UndisclosedAttribute : Attribute
    {
    }
}

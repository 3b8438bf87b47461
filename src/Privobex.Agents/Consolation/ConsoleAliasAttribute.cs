/*
 * Attribute that gives a method, property or parameter an extra console name; one target may carry
 * several.
 */
using System;

namespace Privobex.Consolation
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = true)]
    public sealed class ConsoleAliasAttribute : Attribute
    {
        public ConsoleAliasAttribute(string alias)
        {
            this.Alias = alias;
        }

        public string Alias { get; }
    }
}

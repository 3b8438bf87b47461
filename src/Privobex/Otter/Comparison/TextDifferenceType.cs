/*
 * Kind of change in a diff segment; values must match the diff library's operation order.
 */
using System;

namespace Privobex.Otter.Comparison
{
    public enum TextDifferenceType
    {
        Delete = 0,
        Insert = 1,
        Equal = 2
    }
}

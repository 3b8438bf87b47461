/*
 * Loads every stored configuration row into a case-insensitive dictionary keyed by name, held in a
 * cache that writers invalidate after changing a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privobex.Otter.Data;

namespace Privobex.Otter;

internal static class InternalConfig
{
    private static Dictionary<string, string> ReadConfigValues()
    {
        var values = DB.Configuration_GetValues();

        return values.ToDictionary(v => v.Key_Name, v => v.Value_Text, StringComparer.OrdinalIgnoreCase);
    }

    public static readonly LazyCached<Dictionary<string, string>> Cache = new(ReadConfigValues);
}

/*
 * Typed read and write access to stored configuration settings for a derived settings type, where
 * each setting's key is the type's scope plus the calling member's name. Reads come from the
 * shared cached dictionary and turn blank or unparsable text into null. Writes store text through
 * the database and then drop the cache, so the next read reloads all values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Privobex.Otter.Data;

namespace Privobex.Otter;

public abstract class OtterConfig<TConfig> where TConfig : OtterConfig<TConfig>
{
    /// <summary>
    /// A static field of a generic class, so each TConfig has its own scope; PublicationOnly lets
    /// racing threads each run BuildScope, and the first result published is kept.
    /// </summary>
    private static readonly Lazy<string> rootScope = new(BuildScope, LazyThreadSafetyMode.PublicationOnly);

    /// <summary>
    /// CallerMemberName fills key with the calling property's name, so a property Url read on a
    /// type scoped as Web uses the key "Web.Url".
    /// </summary>
    protected static string? ReadValue([CallerMemberName] string? key = null) => ReadFullyQualifiedValue(GetFullyQualifiedKey(key));
    protected static string? ReadPath([CallerMemberName] string? key = null) => ReadValue(key);
    protected static string[]? ReadArray([CallerMemberName] string? key = null)
    {
        var value = ReadFullyQualifiedValue(GetFullyQualifiedKey(key));
        if (string.IsNullOrWhiteSpace(value))
            return null;
        // Splits on commas, trims and drops empty parts: " a, ,b " gives ["a", "b"], and a value
        // with only commas gives null.
        var array = value.Trim().Split(',').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)).ToArray();
        return array.Length == 0 ? null : array;
    }
    protected static void WriteArray(string[]? value, [CallerMemberName] string? key = null)
    {
        GetFullyQualifiedKey(key);
        if (value == null || value.Length == 0)
            WriteValue((string?)null, key);
        else
            WriteValue(AH.NullIf(string.Join(", ", value.Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s))), string.Empty), key);
    }
    protected static void WriteValue(string? value, [CallerMemberName] string? key = null) => WriteFullyQualifiedValue(GetFullyQualifiedKey(key), value);
    protected static bool? ReadBoolean([CallerMemberName] string? key = null)
    {
        var value = ReadFullyQualifiedValue(GetFullyQualifiedKey(key));
        if (string.IsNullOrWhiteSpace(value))
            return null;
        // Text that bool.TryParse rejects is tried with YNIndicator.TryParse; if neither
        // recognizes it, the result is null.
        if (bool.TryParse(value.Trim(), out var boolResult))
            return boolResult;
        var ynResult = Privobex.Data.YNIndicator.TryParse(value.Trim());
        if (ynResult == null)
            return null;
        return (bool)ynResult.Value;
    }
    protected static void WriteValue(bool? value, [CallerMemberName] string? key = null) => DefaultWriteValue(GetFullyQualifiedKey(key), value);
    protected static DateTime? ReadDateTime([CallerMemberName] string? key = null)
    {
        var value = ReadFullyQualifiedValue(GetFullyQualifiedKey(key));
        if (string.IsNullOrWhiteSpace(value))
            return null;
        // A value without an offset is treated as UTC and the result is converted to UTC; text is
        // parsed with the current culture.
        if (DateTime.TryParse(value.Trim(), null, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var dateTimeResult))
            return dateTimeResult;
        return null;
    }
    /// <summary>
    /// The "o" round-trip format keeps the full value and its kind, so ReadDateTime can parse it
    /// back.
    /// </summary>
    protected static void WriteValue(DateTime? value, [CallerMemberName] string? key = null) => WriteFullyQualifiedValue(GetFullyQualifiedKey(key), value == null ? string.Empty : value.Value.ToString("o"));
    protected static int? ReadInt32([CallerMemberName] string? key = null)
    {
        var value = ReadFullyQualifiedValue(GetFullyQualifiedKey(key));
        if (string.IsNullOrWhiteSpace(value))
            return null;
        if (int.TryParse(value.Trim(), out var intResult))
            return intResult;
        return null;
    }
    protected static void WriteValue(int? value, [CallerMemberName] string? key = null) => DefaultWriteValue(GetFullyQualifiedKey(key), value);
    protected static Version? ReadVersion([CallerMemberName] string? key = null)
    {
        var value = ReadFullyQualifiedValue(GetFullyQualifiedKey(key));
        if (string.IsNullOrWhiteSpace(value))
            return null;
        Version.TryParse(value, out var versionResult);
        return versionResult;
    }
    protected static void WriteValue(Version? value, [CallerMemberName] string? key = null) => DefaultWriteValue(GetFullyQualifiedKey(key), value);

    /// <summary>
    /// Null is stored as an empty string, which reads back as null.
    /// </summary>
    private static void DefaultWriteValue<TValue>(string scopedKey, TValue? value) => WriteFullyQualifiedValue(scopedKey, value == null ? string.Empty : value.ToString());

    private static string GetFullyQualifiedKey(string? key) => rootScope.Value + "." + key;

    private static string? ReadFullyQualifiedValue(string scopedKey) => DictionaryExtensions.GetValueOrDefault((IReadOnlyDictionary<string, string>)InternalConfig.Cache.Value, scopedKey);
    private static void WriteFullyQualifiedValue(string scopedKey, string? value)
    {
        // The database write comes before the cache is dropped so that a reload picks up the new
        // value.
        DB.Configuration_SetValue(scopedKey, value);

        //get fresh copy from DB
        InternalConfig.Cache.Invalidate();
        OtterConfig.OnCacheInvalidated();
    }

    /// <summary>
    /// A top-level type uses its own name; a nested type joins the names of its declaring types,
    /// stopping before OtterConfig: Bar nested in Foo nested in OtterConfig gives "Foo.Bar".
    /// </summary>
    private static string BuildScope()
    {
        if (!typeof(TConfig).IsNested)
            return typeof(TConfig).Name;

        var builder = new List<string>();
        Type? type = typeof(TConfig);
        while (type != null && type != typeof(OtterConfig))
        {
            builder.Add(type.Name);
            type = type.IsNested ? type.DeclaringType : null;
        }

        builder.Reverse();

        return string.Join(".", builder);
    }
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;

namespace Privobex.Data
{
    /// <summary>
    /// Reads the rows of the current result set into instances of a row class, matching each
    /// column to the property or field of the same name (case-insensitive). Columns without a
    /// matching member are skipped.
    /// </summary>
    public static class StrongDataReader
    {
        /// <summary>
        /// One setter table per row type, shared across threads. GetOrAdd may run BuildSetters more
        /// than once under contention, but only one table is kept.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Dictionary<string, Action<object, object>>> setters = new();

        public static List<T> Read<T>(StoredProcedureResult result) where T : new()
        {
            var reader = result.Reader;
            // The map is built per result set from its column names, with index i matching column
            // i.
            var map = GetColumnSetters<T>(reader);
            var rows = new List<T>();
            while (reader.Read())
                rows.Add(ReadRow<T>(reader, map));
            return rows;
        }
        public static async Task<IList<T>> ReadAllAsync<T>(StoredProcedureResult result) where T : new()
        {
            var reader = result.Reader;
            var map = GetColumnSetters<T>(reader);
            var rows = new List<T>();
            while (await reader.ReadAsync().ConfigureAwait(false))
                rows.Add(ReadRow<T>(reader, map));
            return rows;
        }

        /// <summary>
        /// The cast unboxes, so the converted object must be exactly T or Nullable&lt;T&gt;.
        /// </summary>
        public static T ConvertValue<T>(object value) => (T)ConvertValue(value, typeof(T));

        internal static object ConvertValue(object value, Type targetType)
        {
            // null and DBNull give default for non-nullable value types, e.g. 0 for int, and null
            // otherwise.
            if (value == null || value is DBNull)
                return targetType.IsValueType && Nullable.GetUnderlyingType(targetType) == null ? Activator.CreateInstance(targetType) : null;

            // For a Nullable<int> target, conversion works on int.
            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (type.IsInstanceOfType(value))
                return value;

            if (type == typeof(YNIndicator))
            {
                if (value is bool b)
                    return (YNIndicator)b;
                // A bool maps directly. Any other value is parsed as "Y" or "N", and anything else
                // throws InvalidCastException.
                return YNIndicator.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture)) ?? throw new InvalidCastException($"\"{value}\" is not a Y/N indicator.");
            }
            // Only "Y" and "N" are handled here. Other strings, such as "true", fall through to
            // Convert.ChangeType.
            if (type == typeof(bool) && value is string s)
            {
                var yn = YNIndicator.TryParse(s);
                if (yn != null)
                    return (bool)yn.Value;
            }
            if (type.IsEnum)
                return value is string name ? Enum.Parse(type, name, true) : Enum.ToObject(type, Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture));
            if (type == typeof(Guid))
                return value is byte[] bytes ? new Guid(bytes) : Guid.Parse(value.ToString());
            if (type == typeof(string) && value is byte[] utf8)
                return PrivobexLib.UTF8Encoding.GetString(utf8);
            if (type == typeof(byte[]) && value is string text)
                return PrivobexLib.UTF8Encoding.GetBytes(text);

            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static T ReadRow<T>(DbDataReader reader, Action<object, object>[] map) where T : new()
        {
            object row = new T();
            // A null entry is a column with no matching member, and it is skipped.
            for (int i = 0; i < map.Length; i++)
                map[i]?.Invoke(row, reader.GetValue(i));
            return (T)row;
        }

        private static Action<object, object>[] GetColumnSetters<T>(DbDataReader reader)
        {
            var members = setters.GetOrAdd(typeof(T), BuildSetters);
            var map = new Action<object, object>[reader.FieldCount];
            for (int i = 0; i < map.Length; i++)
                members.TryGetValue(reader.GetName(i), out map[i]);
            return map;
        }

        private static Dictionary<string, Action<object, object>> BuildSetters(Type type)
        {
            var result = new Dictionary<string, Action<object, object>>(StringComparer.OrdinalIgnoreCase);
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

            foreach (var field in type.GetFields(flags))
            {
                // Readonly fields are skipped. Names containing "<" are auto-property backing
                // fields; those are reached through their property below.
                if (!field.IsInitOnly && !field.Name.Contains("<"))
                    result[field.Name] = (o, v) => field.SetValue(o, ConvertValue(v, field.FieldType));
            }
            foreach (var prop in type.GetProperties(flags))
            {
                var setter = prop.GetSetMethod(true);
                // Indexers are skipped, since they cannot take a single column value.
                if (setter != null && prop.GetIndexParameters().Length == 0)
                {
                    // Properties are added after fields, so a property replaces a field whose name
                    // differs only by case, e.g. field "id" and property "Id".
                    result[prop.Name] = (o, v) => prop.SetValue(o, ConvertValue(v, prop.PropertyType));
                }
                else
                {
                    // A get-only auto-property is written through its backing field.
                    var backing = type.GetField($"<{prop.Name}>k__BackingField", flags);
                    if (backing != null)
                        result[prop.Name] = (o, v) => backing.SetValue(o, ConvertValue(v, backing.FieldType));
                }
            }
            return result;
        }
    }
}

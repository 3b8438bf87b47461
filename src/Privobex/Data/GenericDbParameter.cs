using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Microsoft.SqlServer.Server;
using MySqlConnector;
using Newtonsoft.Json;

namespace Privobex.Data
{
    /// <summary>
    /// One argument of a stored procedure call. After the call, <see cref="Value"/> holds what
    /// the procedure wrote to an output parameter.
    /// </summary>
    public sealed class GenericDbParameter
    {
        public GenericDbParameter(string name, DbType type, int size, ParameterDirection direction, object value)
        {
            this.Name = name;
            this.Type = type;
            this.Size = size;
            this.Direction = direction;
            this.Value = value;
        }
        /// <summary>
        /// A table-valued parameter: the rows go to the procedure as one JSON array of objects,
        /// one property per column (dates as "yyyy-MM-dd HH:mm:ss.ffffff", binary values as
        /// base64). A null sequence is sent as null.
        /// </summary>
        public GenericDbParameter(string name, IEnumerable rows)
            : this(name, DbType.String, -1, ParameterDirection.Input, rows == null ? null : ToJson(rows))
        {
        }

        public string Name { get; }
        public DbType Type { get; }
        public int Size { get; }
        public ParameterDirection Direction { get; }
        public object Value { get; set; }

        internal MySqlParameter CreateParameter()
        {
            object value = this.Value switch
            {
                null => DBNull.Value,
                YNIndicator yn => (string)yn,
                _ => this.Value
            };

            var p = new MySqlParameter(this.Name, value) { Direction = this.Direction };
            p.DbType = this.Type switch
            {
                DbType.Xml or DbType.AnsiString or DbType.AnsiStringFixedLength or DbType.StringFixedLength => DbType.String,
                _ => this.Type
            };
            return p;
        }

        private static string ToJson(IEnumerable rows)
        {
            var list = new List<Dictionary<string, object>>();
            foreach (var row in rows)
            {
                var record = ((ITableValuedInput)row).ToSqlDataRecord();
                var values = new Dictionary<string, object>();
                for (int i = 0; i < record.FieldCount; i++)
                {
                    var value = record.IsDBNull(i) ? null : record.GetValue(i);
                    if (value is DateTime d)
                        value = d.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture);
                    else if (value is byte[] b)
                        value = Convert.ToBase64String(b);
                    values[record.GetName(i)] = value;
                }
                list.Add(values);
            }
            return JsonConvert.SerializeObject(list);
        }
    }

    /// <summary>
    /// A row type that can be sent in a table-valued parameter.
    /// </summary>
    public interface ITableValuedInput
    {
        SqlDataRecord ToSqlDataRecord();
    }

    /// <summary>
    /// Marks a class that lists the codes one database column may hold.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class DbDataDomainAttribute : Attribute
    {
    }

    /// <summary>
    /// A yes/no value stored in the database as the one-character code "Y" or "N".
    /// </summary>
    public readonly struct YNIndicator : IEquatable<YNIndicator>
    {
        private readonly bool value;

        private YNIndicator(bool value) => this.value = value;

        public static YNIndicator Yes => new(true);
        public static YNIndicator No => new(false);

        public static implicit operator YNIndicator(bool value) => new(value);
        public static explicit operator bool(YNIndicator value) => value.value;
        public static explicit operator string(YNIndicator value) => value.value ? "Y" : "N";

        public static bool operator ==(YNIndicator a, YNIndicator b) => a.value == b.value;
        public static bool operator !=(YNIndicator a, YNIndicator b) => a.value != b.value;

        /// <summary>
        /// Accepts "Y" or "N" (any case, surrounding blanks ignored); anything else gives null.
        /// </summary>
        public static YNIndicator? TryParse(string s)
        {
            switch (s?.Trim().ToUpperInvariant())
            {
                case "Y":
                    return Yes;
                case "N":
                    return No;
                default:
                    return null;
            }
        }

        public bool Equals(YNIndicator other) => this.value == other.value;
        public override bool Equals(object obj) => obj is YNIndicator other && this.Equals(other);
        public override int GetHashCode() => this.value.GetHashCode();
        public override string ToString() => (string)this;
    }
}

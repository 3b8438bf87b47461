/*
 * Turns one log entry into a four-column SqlDataRecord. The sequence and level go in as ints, the
 * text as a varbinary(max) value and the date as a SQL datetime, each at the ordinal of its
 * SqlMetaData entry.
 */
using System;
using System.Data;
using Privobex.Data;
using Microsoft.SqlServer.Server;
using System.Data.SqlTypes;

namespace Privobex.Otter.Data
{
    public static partial class TableTypes
    {
        public class ScopedExecutionLogEntry : ITableValuedInput
        {
            private static readonly SqlMetaData[] metadata = new SqlMetaData[]
            {
                new SqlMetaData("LogEntry_Sequence", SqlDbType.Int),
                new SqlMetaData("LogEntry_Level", SqlDbType.Int),
                new SqlMetaData("LogEntry_Text", SqlDbType.VarBinary, -1),
                new SqlMetaData("LogEntry_Date", SqlDbType.DateTime)
            };

            public ScopedExecutionLogEntry() { }

            public int LogEntry_Sequence { get; set; }
            public int LogEntry_Level { get; set; }
            public byte[] LogEntry_Text { get; set; }
            public DateTime LogEntry_Date { get; set; }

            /// <summary>
            /// This is an explicit interface implementation, so it can be reached only through an
            /// ITableValuedInput reference. Each call allocates a new record over the shared
            /// metadata.
            /// </summary>
            SqlDataRecord ITableValuedInput.ToSqlDataRecord()
            {
                var result = new SqlDataRecord(metadata);

                result.SetInt32(0, this.LogEntry_Sequence);
                result.SetInt32(1, this.LogEntry_Level);
                // The text is held as bytes, so it is wrapped in SqlBinary to match the
                // VarBinary(max) column.
                result.SetSqlBinary(2, new SqlBinary(this.LogEntry_Text));
                result.SetDateTime(3, this.LogEntry_Date);

                return result;
            }
        }
    }
}

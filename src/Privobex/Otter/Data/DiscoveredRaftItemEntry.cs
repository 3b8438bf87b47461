/*
 * Maps one discovered raft item onto a five-column SqlDataRecord. The column order, names and
 * sizes come from a static SqlMetaData array. Callers set the properties, then call
 * ToSqlDataRecord through an ITableValuedInput reference, and it copies each property to its
 * ordinal.
 */
using System.Data;
using Privobex.Data;
using Microsoft.SqlServer.Server;

namespace Privobex.Otter.Data
{
    public static partial class TableTypes
    {
        public class DiscoveredRaftItemEntry : ITableValuedInput
        {
            /// <summary>
            /// Every record shares this array. Ordinals 0 to 4 in ToSqlDataRecord index it, so
            /// reordering entries means changing the Set calls to match. A length of -1 makes the
            /// description an nvarchar(max) column.
            /// </summary>
            private static readonly SqlMetaData[] metadata = new SqlMetaData[]
            {
                new SqlMetaData("Raft_Id", SqlDbType.Int),
                new SqlMetaData("RaftItemType_Code", SqlDbType.Int),
                new SqlMetaData("RaftItem_Name", SqlDbType.VarChar, 200),
                new SqlMetaData("DisplayName_Text", SqlDbType.NVarChar, 200),
                new SqlMetaData("Description_Text", SqlDbType.NVarChar, -1)
            };

            public DiscoveredRaftItemEntry() { }

            public int Raft_Id { get; set; }
            public int RaftItemType_Code { get; set; }
            public string RaftItem_Name { get; set; }
            public string DisplayName_Text { get; set; }
            public string Description_Text { get; set; }

            SqlDataRecord ITableValuedInput.ToSqlDataRecord()
            {
                var result = new SqlDataRecord(metadata);

                result.SetInt32(0, this.Raft_Id);
                result.SetInt32(1, this.RaftItemType_Code);
                result.SetString(2, this.RaftItem_Name);
                // Only the display name and the description are written as DBNull when null. The
                // other three columns are passed to SetInt32 and SetString as given.
                if (this.DisplayName_Text == null) result.SetDBNull(3); else result.SetString(3, this.DisplayName_Text);
                if (this.Description_Text == null) result.SetDBNull(4); else result.SetString(4, this.Description_Text);

                return result;
            }
        }
    }
}

/*
 * Maps one container found on a server to a six-column SqlDataRecord whose layout comes from a
 * static SqlMetaData array. The columns are name, id, image tag, image id, an optional role id and
 * an Xml details column. Callers set the properties and call ToSqlDataRecord through
 * ITableValuedInput, and the method writes each value at its metadata ordinal.
 */
using System.Collections.Generic;
using System.Data;
using Privobex.Data;
using Microsoft.SqlServer.Server;

namespace Privobex.Otter.Data
{
    public static partial class TableTypes
    {
        public class ServerContainerConfigurationEntry : ITableValuedInput
        {
            /// <summary>
            /// Ordinals 0 to 5 in ToSqlDataRecord follow this order. The image tag is sized at 256
            /// characters and the other VarChar columns at 128.
            /// </summary>
            private static readonly SqlMetaData[] metadata = new SqlMetaData[]
            {
                new SqlMetaData("Container_Name",	SqlDbType.VarChar,	128),
                new SqlMetaData("Container_Id", SqlDbType.VarChar, 128),
                new SqlMetaData("Image_Tag_Name", SqlDbType.VarChar, 256),
                new SqlMetaData("Image_Id", SqlDbType.VarChar, 128),
                new SqlMetaData("CollectedFor_ServerRole_Id", SqlDbType.Int),
                new SqlMetaData("ContainerDetails_Configuration", SqlDbType.Xml),
            };

            public ServerContainerConfigurationEntry() { }

            public string Container_Name { get; set; }
            public string Container_Id { get; set; }
            public string Image_Tag_Name { get; set; }
            public string Image_Id { get; set; }
            public int? CollectedFor_ServerRole_Id { get; set; }
            public string ContainerDetails_Configuration { get; set; }

            SqlDataRecord ITableValuedInput.ToSqlDataRecord()
            {
                var result = new SqlDataRecord(metadata);

                result.SetString(0, this.Container_Name);
                result.SetString(1, this.Container_Id);
                // Of the four VarChar columns, only the image tag is turned into DBNull when null.
                // The name, container id and image id go straight to SetString.
                if (this.Image_Tag_Name != null) result.SetString(2, this.Image_Tag_Name); else result.SetDBNull(2);
                result.SetString(3, this.Image_Id);
                // A missing role id becomes DBNull instead of 0.
                if (CollectedFor_ServerRole_Id.HasValue) result.SetInt32(4, CollectedFor_ServerRole_Id.GetValueOrDefault()); else result.SetDBNull(4);
                if(ContainerDetails_Configuration==null) result.SetDBNull(5); else result.SetString(5, ContainerDetails_Configuration);

                return result;
            }
        }
    }
}

/*
 * Maps one collected server configuration item to a five-column SqlDataRecord described by a
 * static SqlMetaData array. The type and key names are NVarChar, and the drift flag is a single
 * Char. The role id is an optional int, and the configuration goes into an Xml column filled from
 * a string. ToSqlDataRecord writes each property at the ordinal of its metadata entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Privobex.Data;
using Microsoft.SqlServer.Server;

namespace Privobex.Otter.Data
{
    public static partial class TableTypes
    {
        public class ServerConfigurationEntry : ITableValuedInput
        {
            private static readonly SqlMetaData[] metadata = new SqlMetaData[]
            {
                new SqlMetaData("ServerConfigurationType_Name",	SqlDbType.NVarChar,	50),
                new SqlMetaData("ServerConfigurationKey_Name", SqlDbType.NVarChar, 255),
                new SqlMetaData("DriftDetected_Indicator", SqlDbType.Char, 1),
                new SqlMetaData("CollectedFor_ServerRole_Id", SqlDbType.Int),
                new SqlMetaData("ServerConfiguration_Configuration", SqlDbType.Xml),
            };

            public ServerConfigurationEntry() { }

            public string ServerConfigurationType_Name { get; set; }
            public string ServerConfigurationKey_Name { get; set; }
            /// <summary>
            /// Written into the Char(1) column at ordinal 2.
            /// </summary>
            public string DriftDetected_Indicator { get; set; }
            public int? CollectedFor_ServerRole_Id { get; set; }
            public string ServerConfiguration_Configuration { get; set; }

            SqlDataRecord ITableValuedInput.ToSqlDataRecord()
            {
                var result = new SqlDataRecord(metadata);

                result.SetString(0, this.ServerConfigurationType_Name);
                result.SetString(1, this.ServerConfigurationKey_Name);
                result.SetString(2, this.DriftDetected_Indicator);
                // A missing role id is written as DBNull rather than 0. GetValueOrDefault runs
                // only after HasValue is true, so it returns the stored id.
                if (CollectedFor_ServerRole_Id.HasValue) result.SetInt32(3, CollectedFor_ServerRole_Id.GetValueOrDefault()); else result.SetDBNull(3);
                // The Xml column receives the XML as text through SetString, and a null string
                // becomes DBNull.
                if(ServerConfiguration_Configuration==null) result.SetDBNull(4); else result.SetString(4, ServerConfiguration_Configuration);

                return result;
            }
        }
    }
}

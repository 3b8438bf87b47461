/*
 * Turns log messages into rows for the database's execution log procedures, by a synchronous path
 * that numbers messages itself and an asynchronous path that keeps each message's own sequence and
 * time. Text is stored as UTF-8 bytes and the level as its integer value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Inedo.Diagnostics;
using static Privobex.Otter.Data.DB;
using static Privobex.Otter.Data.TableTypes;
using Microsoft.SqlServer.Server;

namespace Privobex.Otter.Execution
{
    public static class BatchLogger
    {
        private static readonly SqlMetaData[] LogEntryMetadata = new[]
        {
            new SqlMetaData("LogEntry_Sequence", System.Data.SqlDbType.Int),
            new SqlMetaData("LogEntry_Level", System.Data.SqlDbType.Int),
            new SqlMetaData("LogEntry_Text", System.Data.SqlDbType.VarBinary, -1L),
            new SqlMetaData("LogEntry_Date", System.Data.SqlDbType.DateTime)
        };

        /// <summary>
        /// Rows are numbered from 1 in enumeration order, so three messages get sequences 1, 2 and
        /// 3, and startSequence is passed on unchanged; Select is deferred, so messages are
        /// converted only as the call reads them.
        /// </summary>
        public static void WriteLogMessages(Context db, int executionId, int scopeSequence, IEnumerable<IMessage> messages, int? startSequence = null)
        {
            db.Executions_AddLogEntries(
                executionId,
                scopeSequence,
                messages.Select((m, i) => GetSqlDataRecord(i + 1, m)),
                startSequence
            );
        }
        public static Task WriteLogMessagesAsync(Context db, int executionId, int scopeSequence, IEnumerable<IExecutionLogMessage> messages)
        {
            // Zero is passed as the start sequence because each row already carries its message's
            // sequence.
            return db.Executions_AddLogEntriesAsync(
                executionId,
                scopeSequence,
                messages.Select(new Func<IExecutionLogMessage, ScopedExecutionLogEntry>(GetSqlDataRecord)),
                0
            );
        }

        /// <summary>
        /// Each row takes the UTC time at which it is converted, not when the message was raised.
        /// </summary>
        private static ScopedExecutionLogEntry GetSqlDataRecord(int sequence, IMessage message)
        {
            return new ScopedExecutionLogEntry
            {
                LogEntry_Sequence = sequence,
                LogEntry_Level = (int)message.Level,
                LogEntry_Text = PrivobexLib.UTF8Encoding.GetBytes(message.Message),
                LogEntry_Date = DateTime.UtcNow
            };
        }
        private static ScopedExecutionLogEntry GetSqlDataRecord(IExecutionLogMessage message)
        {
            return new ScopedExecutionLogEntry
            {
                LogEntry_Sequence = message.Sequence,
                LogEntry_Level = (int)message.Level,
                LogEntry_Text = PrivobexLib.UTF8Encoding.GetBytes(message.Message),
                LogEntry_Date = message.DateTime
            };
        } 
    }
}

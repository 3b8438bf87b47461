/*
 * Shape of one execution log entry: level, text, timestamp and sequence number.
 */
using System;
using Inedo.Diagnostics;

namespace Privobex.Otter.Execution
{
    public interface IExecutionLogMessage
    {
        MessageLevel Level { get; }
        string Message { get; }
        DateTime DateTime { get; }
        int Sequence { get; }
    }
}

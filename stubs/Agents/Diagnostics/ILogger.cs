// Stand-in for the outside SDK's Inedo.Diagnostics ILogger, MessageLevel and LogMessageEventArgs
// (the files also spell the namespace Privobex.Diagnostics; they point at this one).
using System;

namespace Inedo.Diagnostics
{
    public interface ILogger
    {
        void Log(MessageLevel logLevel, string message);
    }

    public enum MessageLevel
    {
        Debug = 0,
        Information = 10,
        Warning = 20,
        Error = 30
    }

    [Serializable]
    public sealed class LogMessageEventArgs : EventArgs
    {
        public LogMessageEventArgs(MessageLevel level, string message)
        {
            this.Level = level;
            this.Message = message;
        }

        public MessageLevel Level { get; }
        public string Message { get; }
    }
}

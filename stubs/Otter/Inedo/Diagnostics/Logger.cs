// Replaces the SDK's process-wide logging (Inedo.Diagnostics: Logger, IMessenger, IMessage, ILogSink).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Inedo.Diagnostics
{
    /// <summary>
    /// One log message.
    /// </summary>
    public interface IMessage
    {
        MessageLevel Level { get; }
        string Message { get; }
        string Category { get; }
        string Details { get; }
        object ContextData { get; }
    }

    /// <summary>
    /// Receives log messages.
    /// </summary>
    public interface ILogSink
    {
        void Log(IMessage message);
    }

    /// <summary>
    /// A destination of the process-wide <see cref="Logger"/>.
    /// </summary>
    public interface IMessenger
    {
        void Initialize();
        void Message(IMessage message);
        void Terminate();
    }

    public sealed class LogMessage : IMessage
    {
        public LogMessage(MessageLevel level, string message, string category = null, string details = null, object contextData = null)
        {
            this.Level = level;
            this.Message = message;
            this.Category = category;
            this.Details = details;
            this.ContextData = contextData;
        }

        public MessageLevel Level { get; }
        public string Message { get; }
        public string Category { get; }
        public string Details { get; }
        public object ContextData { get; }
    }

    /// <summary>
    /// The process-wide log: each message goes to every registered messenger. A messenger that
    /// throws does not stop the others.
    /// </summary>
    public static class Logger
    {
        private static readonly object syncLock = new();
        private static IMessenger[] messengers = new IMessenger[0];

        public static void AddMessenger(IMessenger messenger)
        {
            if (messenger == null)
                throw new ArgumentNullException(nameof(messenger));
            messenger.Initialize();
            lock (syncLock)
                messengers = messengers.Concat(new[] { messenger }).ToArray();
        }

        public static void Log(MessageLevel level, string message, string category = null, string details = null, object contextData = null)
        {
            var entry = new LogMessage(level, message, category, details, contextData);
            foreach (var m in messengers)
            {
                try
                {
                    m.Message(entry);
                }
                catch
                {
                }
            }
        }

        public static void Debug(string message) => Log(MessageLevel.Debug, message);
        public static void Information(string message) => Log(MessageLevel.Information, message);
        public static void Warning(string message) => Log(MessageLevel.Warning, message);
        public static void Error(string message) => Log(MessageLevel.Error, message);
    }
}

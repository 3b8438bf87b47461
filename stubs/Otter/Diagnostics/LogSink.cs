// Stand-in for the SDK's logging helpers on ILogSink (LogDebug, LogInformation, LogWarning, LogError),
// called as extensions or as LogSink.LogDebug(sink, message).
namespace Inedo.Diagnostics
{
    public static partial class LogSink
    {
        public static void LogDebug(this ILogSink log, string message) => log.Log(new LogMessage(MessageLevel.Debug, message));
        public static void LogInformation(this ILogSink log, string message) => log.Log(new LogMessage(MessageLevel.Information, message));
        public static void LogWarning(this ILogSink log, string message) => log.Log(new LogMessage(MessageLevel.Warning, message));
        public static void LogError(this ILogSink log, string message) => log.Log(new LogMessage(MessageLevel.Error, message));
    }
}

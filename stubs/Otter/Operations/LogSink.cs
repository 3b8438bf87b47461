// Replaces the SDK's static logging helpers (Inedo.Diagnostics.LogSink.LogDebug(sink, message)).
namespace Inedo.Diagnostics
{
    public static class LogSink
    {
        public static void LogDebug(ILogSink log, string message) => log.LogDebug(message);
    }
}

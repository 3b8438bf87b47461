// TEMP (otter): minimal copy of the SDK's Inedo.Diagnostics.MessageLevel until the agents branch is merged.
namespace Inedo.Diagnostics
{
    public enum MessageLevel
    {
        Debug = 0,
        Information = 10,
        Warning = 20,
        Error = 30
    }
}

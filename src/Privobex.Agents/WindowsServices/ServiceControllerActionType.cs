namespace Privobex.WindowsServices
{
    /// <summary>
    /// What the service control manager does when a service fails.
    /// </summary>
    public enum ServiceControllerActionType
    {
        None = 0,
        Restart = 1,
        Reboot = 2,
        RunCommand = 3
    }
}

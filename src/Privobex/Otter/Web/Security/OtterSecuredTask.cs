namespace Privobex.Otter.Web.Security
{
    /// <summary>
    /// The tasks a role can grant; each value is the Task_Id of its row in the Tasks table.
    /// </summary>
    public enum OtterSecuredTask
    {
        Admin_ConfigureOtter = 1,
        Admin_ManageSecurity = 2,
        Infrastructure_View = 3,
        Infrastructure_Manage = 4,
        Jobs_View = 5,
        Jobs_Manage = 6,
        Rafts_View = 7,
        Rafts_Manage = 8,
        Credentials_ViewMetadata = 9,
        Credentials_Manage = 10
    }
}

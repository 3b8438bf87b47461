namespace Privobex.Web.Handlers
{
    /// <summary>
    /// The base of a product's API key: each product derives its own key with the permission
    /// flags its API checks, stored as the key's persisted configuration.
    /// </summary>
    public abstract class ApiKey
    {
    }
}

namespace Privobex.Web.Controls
{
    /// <summary>
    /// Indicates a container for ISimpleControls. Allows for implicit global setting of IsIdRequired.
    /// </summary>
    [Undisclosed]
    public interface IMandatoryClientIdPolicyContainer
    {
        /// <summary>
        /// Gets whether or not an ID is required.
        /// </summary>
        bool? IsIdRequired { get; }
    }
}

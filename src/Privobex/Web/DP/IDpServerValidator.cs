/*
 * Validates a single property's value, given its name and accompanying data.
 */
namespace Privobex.Web.DP
{
    public interface IDpServerValidator
    {
        ValidationResults Validate(string propertyName, object propertyValue, object data);
    }
}

/*
 * Runs a validation with no input and returns its results.
 */
namespace Privobex.Web
{
    public interface ISimpleValidator
    {
        ValidationResults Validate();
    }
}

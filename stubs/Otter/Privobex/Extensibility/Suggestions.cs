// Replaces the SDK's suggestion contracts (Privobex.Extensibility ISuggestionProvider, IComponentConfiguration).
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privobex.Extensibility
{
    /// <summary>
    /// The configured property values of a component being edited.
    /// </summary>
    public partial interface IComponentConfiguration
    {
    }

    /// <summary>
    /// Suggests values for a component property.
    /// </summary>
    public interface ISuggestionProvider
    {
        Task<IEnumerable<string>> GetSuggestionsAsync(IComponentConfiguration config);
    }
}

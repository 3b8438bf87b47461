using System.IO;

namespace Privobex.Agents
{
    /// <summary>
    /// A command whose response body the client reads back.
    /// </summary>
    public interface IAgentCommandWithResponse
    {
        object DeserializeResponse(Stream stream);
    }
}

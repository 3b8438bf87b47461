namespace Privobex.Agents
{
    /// <summary>
    /// The first byte of a request body, and the status byte after the id in a response (code 0).
    /// </summary>
    public enum MessageType : byte
    {
        Response = 0,
        ResponseWithError = 1,
        Request = 2,
        Post = 3
    }
}

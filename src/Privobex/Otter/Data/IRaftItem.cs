/*
 * Contract for a raft item exposing its numeric id and raw content bytes.
 */
namespace Privobex.Otter.Data
{
    public interface IRaftItem
    {
        int RaftItem_Id { get; }
        byte[] Content_Bytes { get; }
    }
}

/*
 * Holds a channel name and a numeric server id.
 */
namespace Protocols
{
    public class GameConfigData
    {
        public string? channel { get; set; }
        public long serverid { get; set; }
    }
}

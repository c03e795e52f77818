/*
 * Holds a fixed 64-bit protocol version number as a constant.
 */
namespace NetClient.Packets
{
	public class ProtoInfo 
	{
		public const ulong Version = 16864280072817380187UL;
	}
}

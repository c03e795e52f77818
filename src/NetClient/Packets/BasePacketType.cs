/*
 * Base of every packet; each subclass reports its own custom type id.
 */
namespace NetClient.Packets
{
	public abstract class BasePacketType
	{
		public abstract int GetCustomTypeId();
	}
}

/*
 * Packet requesting stats with no payload. Serialize writes nothing, so SerializeToBytes yields an
 * empty array, and Deserialize returns a new instance without reading the buffer.
 */
namespace NetClient.Packets.MasterServer
{
	[global::System.Serializable]
	public class NCRequestStats : BasePacketType
	{
		public const int CustomTypeId = 112;
		public NCRequestStats() {}
		
		public override int GetCustomTypeId()
		{
			return CustomTypeId;
		}

		public static void Serialize(global::System.IO.Stream stream, NCRequestStats instance)
		{
			
		}
	
		public static byte[] SerializeToBytes(object instance)
		{
			using(var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, (NCRequestStats)instance);
				return ms.ToArray();
			}
		}

		public static object Deserialize(byte[] buffer)
		{
			return new NCRequestStats();
		}
	}
}

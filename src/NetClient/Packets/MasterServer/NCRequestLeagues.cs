/*
 * Packet requesting leagues that carries no data. Serialize writes nothing, so SerializeToBytes
 * returns an empty array, and Deserialize ignores its buffer and returns a new instance.
 */
namespace NetClient.Packets.MasterServer
{
	[global::System.Serializable]
	public class NCRequestLeagues : BasePacketType
	{
		public const int CustomTypeId = 121;
		public NCRequestLeagues() {}
		
		public override int GetCustomTypeId()
		{
			return CustomTypeId;
		}

		public static void Serialize(global::System.IO.Stream stream, NCRequestLeagues instance)
		{
			
		}
	
		public static byte[] SerializeToBytes(object instance)
		{
			using(var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, (NCRequestLeagues)instance);
				return ms.ToArray();
			}
		}

		public static object Deserialize(byte[] buffer)
		{
			return new NCRequestLeagues();
		}
	}
}

/*
 * Packet requesting the leaderboard for one mode. Its only content is a signed byte mode id, which
 * Serialize writes and Deserialize reads back.
 */
namespace NetClient.Packets.MasterServer
{
	[global::System.Serializable]
	public class NCRequestLeaderbord : BasePacketType
	{
		public const int CustomTypeId = 119;
		public NCRequestLeaderbord() {}
		private sbyte _ModeId;
		public sbyte ModeId
		{
			get { return _ModeId; }
			set { _ModeId = value; }
		}
		
		public override int GetCustomTypeId()
		{
			return CustomTypeId;
		}

		public static void Serialize(global::System.IO.Stream stream, NCRequestLeaderbord instance)
		{
			// No tag or length comes before the value, so the reader must already know the packet
			// type from its id.
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteInt8(stream, instance.ModeId);
		}
	
		public static byte[] SerializeToBytes(object instance)
		{
			using(var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, (NCRequestLeaderbord)instance);
				return ms.ToArray();
			}
		}

		public static object Deserialize(byte[] buffer)
		{
			return new NCRequestLeaderbord() { ModeId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadInt8(new global::System.IO.MemoryStream(buffer)) };
		}
	}
}

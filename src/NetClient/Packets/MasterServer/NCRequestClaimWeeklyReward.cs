/*
 * Packet asking to claim a weekly reward for one mode. Its only content is a signed byte mode id,
 * written with WriteInt8 and read back with ReadInt8 from a new MemoryStream over the buffer.
 */
namespace NetClient.Packets.MasterServer
{
	[global::System.Serializable]
	public class NCRequestClaimWeeklyReward : BasePacketType
	{
		public const int CustomTypeId = 123;
		public NCRequestClaimWeeklyReward() {}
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

		public static void Serialize(global::System.IO.Stream stream, NCRequestClaimWeeklyReward instance)
		{
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteInt8(stream, instance.ModeId);
		}
	
		public static byte[] SerializeToBytes(object instance)
		{
			using(var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, (NCRequestClaimWeeklyReward)instance);
				return ms.ToArray();
			}
		}

		public static object Deserialize(byte[] buffer)
		{
			// Only the first value in the buffer is read, and any bytes after it are ignored.
			return new NCRequestClaimWeeklyReward() { ModeId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadInt8(new global::System.IO.MemoryStream(buffer)) };
		}
	}
}

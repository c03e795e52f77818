/*
 * Packet holding one mission id, written as a single unsigned value with no field tag.
 * SerializeToBytes runs Serialize into a MemoryStream to produce the byte array, and Deserialize
 * turns that array back into an instance.
 */
namespace NetClient.Packets.MasterServer
{
	[global::System.Serializable]
	public class NCBattlePvEBegin : BasePacketType
	{
		public const int CustomTypeId = 115;
		public NCBattlePvEBegin() {}
		private uint _MissionId;
		public uint MissionId
		{
			get { return _MissionId; }
			set { _MissionId = value; }
		}
		
		public override int GetCustomTypeId()
		{
			return CustomTypeId;
		}

		public static void Serialize(global::System.IO.Stream stream, NCBattlePvEBegin instance)
		{
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, instance.MissionId);
		}
	
		public static byte[] SerializeToBytes(object instance)
		{
			using(var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, (NCBattlePvEBegin)instance);
				return ms.ToArray();
			}
		}

		public static object Deserialize(byte[] buffer)
		{
			// Only the first value in the buffer is read, and any bytes after it are ignored.
			return new NCBattlePvEBegin() { MissionId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(new global::System.IO.MemoryStream(buffer)) };
		}
	}
}

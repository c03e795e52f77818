/*
 * Packet naming one achievement to claim. Its signed id is cast to uint and written as a single
 * untagged value, then read back and cast to int.
 */
namespace NetClient.Packets.MasterServer
{
	[global::System.Serializable]
	public class NCRequestAchievementClaim : BasePacketType
	{
		public const int CustomTypeId = 126;
		public NCRequestAchievementClaim() {}
		private int _AchievementId;
		public int AchievementId
		{
			get { return _AchievementId; }
			set { _AchievementId = value; }
		}
		
		public override int GetCustomTypeId()
		{
			return CustomTypeId;
		}

		public static void Serialize(global::System.IO.Stream stream, NCRequestAchievementClaim instance)
		{
			// The unchecked cast keeps the bit pattern. A negative id such as -1 goes out as
			// 4294967295 and comes back as -1 after the int cast in Deserialize.
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint) instance.AchievementId);
		}
	
		public static byte[] SerializeToBytes(object instance)
		{
			using(var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, (NCRequestAchievementClaim)instance);
				return ms.ToArray();
			}
		}

		public static object Deserialize(byte[] buffer)
		{
			return new NCRequestAchievementClaim() { AchievementId = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(new global::System.IO.MemoryStream(buffer)) };
		}
	}
}

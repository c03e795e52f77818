/*
 * Packet asking to change an achievement's counter. It carries an achievement id and a counter
 * delta, each cast from int to uint and written without tags in that order. Deserialize reads them
 * back in the same order and casts each to int.
 */
namespace NetClient.Packets.MasterServer
{
	[global::System.Serializable]
	public class NCRequestAchievementUpdate : BasePacketType
	{
		public const int CustomTypeId = 125;
		public NCRequestAchievementUpdate() {}
		private int _AchievementId;
		public int AchievementId
		{
			get { return _AchievementId; }
			set { _AchievementId = value; }
		}
		private int _CounterDelta;
		public int CounterDelta
		{
			get { return _CounterDelta; }
			set { _CounterDelta = value; }
		}
		
		public override int GetCustomTypeId()
		{
			return CustomTypeId;
		}

		public static void Serialize(global::System.IO.Stream stream, NCRequestAchievementUpdate instance)
		{
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint) instance.AchievementId);
			// A negative delta keeps its bit pattern through both casts. For example, -3 is
			// written as 4294967293 and read back as -3.
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint) instance.CounterDelta);
		}
	
		public static byte[] SerializeToBytes(object instance)
		{
			using(var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, (NCRequestAchievementUpdate)instance);
				return ms.ToArray();
			}
		}

		public static object Deserialize(byte[] buffer)
		{
			var ms = new global::System.IO.MemoryStream(buffer);
			return new NCRequestAchievementUpdate() { AchievementId = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(ms), CounterDelta = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(ms) };
		}
	}
}

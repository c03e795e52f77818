/*
 * Packet reporting the end of a mission. It holds a mission id, a result descriptor and a stats
 * object, written one after another with no field tags. Serialize writes them in that fixed order.
 * Deserialize reads them in the same order from one shared MemoryStream, so each nested
 * Deserialize must stop exactly where its own data ends.
 */
namespace NetClient.Packets.MasterServer
{
	[global::System.Serializable]
	public class NCBattlePvEEnd : BasePacketType
	{
		public const int CustomTypeId = 116;
		public NCBattlePvEEnd() {}
		private uint _MissionId;
		public uint MissionId
		{
			get { return _MissionId; }
			set { _MissionId = value; }
		}
		private global::NetClient.SharedTypes.BattlePvEResultDescriptor _Descriptor;
		public global::NetClient.SharedTypes.BattlePvEResultDescriptor Descriptor
		{
			get { return _Descriptor; }
			set { _Descriptor = value; }
		}
		private global::NetClient.SharedTypes.BattlePvEStats _Stats;
		public global::NetClient.SharedTypes.BattlePvEStats Stats
		{
			get { return _Stats; }
			set { _Stats = value; }
		}
		
		public override int GetCustomTypeId()
		{
			return CustomTypeId;
		}

		public static void Serialize(global::System.IO.Stream stream, NCBattlePvEEnd instance)
		{
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, instance.MissionId);
			// Both nested objects must be set before serializing. A null one throws
			// ArgumentNullException after the mission id has already gone into the stream.
			if(instance.Descriptor == null)
				throw new global::System.ArgumentNullException("Descriptor", "Required by proto specification.");
			global::NetClient.SharedTypes.BattlePvEResultDescriptor.Serialize(stream, instance.Descriptor);
			if(instance.Stats == null)
				throw new global::System.ArgumentNullException("Stats", "Required by proto specification.");
			global::NetClient.SharedTypes.BattlePvEStats.Serialize(stream, instance.Stats);
		}
	
		public static byte[] SerializeToBytes(object instance)
		{
			using(var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, (NCBattlePvEEnd)instance);
				return ms.ToArray();
			}
		}

		public static object Deserialize(byte[] buffer)
		{
			var ms = new global::System.IO.MemoryStream(buffer);
			// Object initializer members run left to right, so the three reads follow the order in
			// which Serialize wrote them.
			return new NCBattlePvEEnd() { MissionId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(ms), Descriptor = global::NetClient.SharedTypes.BattlePvEResultDescriptor.Deserialize(ms), Stats = global::NetClient.SharedTypes.BattlePvEStats.Deserialize(ms) };
		}
	}
}

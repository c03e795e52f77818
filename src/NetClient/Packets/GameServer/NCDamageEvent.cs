/*
 * Encodes a damage report as four fields in a fixed order, with no tags or length prefix, and
 * rebuilds it from a byte buffer by reading the same fields in the same order. SerializeToBytes
 * and Deserialize take and return object, and the packet kind is identified by type id 10.
 */
namespace NetClient.Packets.GameServer
{
  [System.Serializable]
  public class NCDamageEvent : BasePacketType
  {
    public const int CustomTypeId = 10;

    public NCDamageEvent()
    {
    }

    public override int GetCustomTypeId()
    {
      return 10;
    }

    public byte TargetBattlePlayerId { get; set; }

    public int Damage { get; set; }

    public byte BodyPart { get; set; }

    public byte NetSlotId { get; set; }

    public static void Serialize(System.IO.Stream stream, NCDamageEvent instance)
    {
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt8(stream, instance.TargetBattlePlayerId);
      // Damage is cast to uint for writing and back to int on reading, so a negative value such as
      // -5 round-trips unchanged through the unchecked casts.
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint) instance.Damage);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt8(stream, instance.BodyPart);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt8(stream, instance.NetSlotId);
    }

    public static byte[] SerializeToBytes(object instance)
    {
      using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
      {
        NCDamageEvent.Serialize((System.IO.Stream) memoryStream, (NCDamageEvent) instance);
        return memoryStream.ToArray();
      }
    }

    public static object Deserialize(byte[] buffer)
    {
      System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(buffer);
      // Initializer assignments run in written order, so these reads must keep the same sequence
      // as the writes in Serialize.
      return new NCDamageEvent() { TargetBattlePlayerId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt8(memoryStream), Damage = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(memoryStream), BodyPart = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt8(memoryStream), NetSlotId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt8(memoryStream) };
    }
  }
}

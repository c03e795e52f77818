/*
 * Carries a single slot byte under type id 13, written as the only field and read back from the
 * start of the buffer.
 */
namespace NetClient.Packets.GameServer
{
  [System.Serializable]
  public class NCItemUse : BasePacketType
  {
    public const int CustomTypeId = 13;

    public NCItemUse()
    {
    }

    public override int GetCustomTypeId()
    {
      return 13;
    }

    public byte SlotId { get; set; }

    public static void Serialize(System.IO.Stream stream, NCItemUse instance)
    {
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt8(stream, instance.SlotId);
    }

    public static byte[] SerializeToBytes(object instance)
    {
      using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
      {
        // Any argument that is not an NCItemUse makes this cast throw InvalidCastException.
        NCItemUse.Serialize((System.IO.Stream) memoryStream, (NCItemUse) instance);
        return memoryStream.ToArray();
      }
    }

    public static object Deserialize(byte[] buffer)
    {
      // Only one field is read, so any bytes after it in the buffer are ignored.
      return new NCItemUse() { SlotId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt8(new System.IO.MemoryStream(buffer)) };
    }
  }
}

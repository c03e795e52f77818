/*
 * Defines two game-server packets, each with static methods that turn it into bytes and back.
 * SerializeToBytes casts an untyped instance, runs Serialize into a MemoryStream and returns the
 * stream's bytes. Deserialize rebuilds a packet by reading fields in the same order Serialize
 * wrote them. No field keys are written, so field order alone gives the layout. NCBattleLoaded has
 * no fields, so its payload is empty.
 */
namespace NetClient.Packets.GameServer
{
    using System;
    using System.Text;
    using System.IO;
    using SilentOrbit.ProtocolBuffers;
    
    [Serializable]
    public class NCBattleLoaded : BasePacketType
    {
        /// <summary>
        /// The id 15 differs from every other packet id in these files, and GetCustomTypeId returns
        /// it.
        /// </summary>
        public const int CustomTypeId = 15;
        
        public NCBattleLoaded()
        {
        }
        
        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }
        
        public static void Serialize(System.IO.Stream stream, NetClient.Packets.GameServer.NCBattleLoaded instance)
        {
            // No fields to write, so the serialized form is zero bytes. Because the instance is
            // never read, SerializeToBytes(null) also yields an empty array instead of throwing.
            return;
        }
        
        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, ((NetClient.Packets.GameServer.NCBattleLoaded)(instance)));
                return ms.ToArray();
            }
        }
        
        public static object Deserialize(byte[] buffer)
        {
            // The buffer is ignored, so any input, empty or not, yields a fresh empty packet.
            return new NCBattleLoaded();
        }
    }
    
    [Serializable]
    public class NCJoinGame : BasePacketType
    {
        public const int CustomTypeId = 17;
        
        public NCJoinGame()
        {
        }
        
        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }
        
        public ulong ClientId
        {
            get;
            set;
        }
        
        public string Token
        {
            get;
            set;
        }
        
        public static void Serialize(System.IO.Stream stream, NetClient.Packets.GameServer.NCJoinGame instance)
        {
            // ClientId is written before Token is checked, so a null Token throws after bytes are
            // already on the stream. A caller passing its own stream is left with a partial
            // packet.
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, instance.ClientId);
            if ((instance.Token == null))
            {
                throw new System.ArgumentNullException("Token", "Required by proto specification.");
            }
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.Token));
        }
        
        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, ((NetClient.Packets.GameServer.NCJoinGame)(instance)));
                return ms.ToArray();
            }
        }
        
        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            // The two reads follow Serialize's write order. Reordering either side would misread
            // the buffer.
            return new NCJoinGame() { ClientId = ProtocolParser.ReadUInt64(ms), Token = Encoding.UTF8.GetString(ProtocolParser.ReadBytes(ms)) };
        }
    }
}

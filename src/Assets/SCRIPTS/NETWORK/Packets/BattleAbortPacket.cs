/*
 * Protobuf packet with no body, tagged Reserved13 (20). Because it has no members, it serializes
 * to an empty byte array.
 */
using AlienServer.Common;
using AlienServer.Common.Events;
using ProtoBuf;

namespace Assets.SCRIPTS.NETWORK.Packets
{
    [ProtoContract(SkipConstructor = true)]
    public class BattleAbortPacket : ICustomPacket
    {
        public PacketTypes PacketType { get { return PacketTypes.Reserved13; } }

        /// <summary>
        /// Because SkipConstructor is set, this constructor runs only when code creates the packet
        /// directly, not on deserialization.
        /// </summary>
        public BattleAbortPacket()
        {
            
        }
    }
}

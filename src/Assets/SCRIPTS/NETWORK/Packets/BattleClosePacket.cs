/*
 * Protobuf packet with no members, tagged Reserved9 (17), so its serialized form is an empty byte
 * array.
 */
using AlienServer.Common;
using AlienServer.Common.Events;
using ProtoBuf;

namespace Assets.SCRIPTS.NETWORK.Packets
{
    [ProtoContract(SkipConstructor = true)]
    public class BattleClosePacket : ICustomPacket
    {
        public PacketTypes PacketType { get { return PacketTypes.Reserved9; } }
    }
}

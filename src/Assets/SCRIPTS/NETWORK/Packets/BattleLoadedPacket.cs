/*
 * Protobuf packet with no members, tagged Reserved12 (19). Because SkipConstructor is set, the
 * empty constructor runs only when code creates the packet directly.
 */
using AlienServer.Common;
using AlienServer.Common.Events;
using ProtoBuf;

namespace Assets.SCRIPTS.NETWORK.Packets
{
    [ProtoContract(SkipConstructor = true)]
    public class BattleLoadedPacket : ICustomPacket
    {
        public PacketTypes PacketType { get { return PacketTypes.Reserved12; } }

        public BattleLoadedPacket()
        {
            
        }
    }
}

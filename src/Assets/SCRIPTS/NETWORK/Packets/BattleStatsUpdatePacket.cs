/*
 * Protobuf packet tagged Reserved14 (21) that sends an attacker id, a target id and a cooldown in
 * seconds. It declares no constructor, so protobuf-net uses the implicit one and fills the values
 * through the setters.
 */
using AlienServer.Common;
using AlienServer.Common.Events;
using AlienServer.Common.Models;
using ProtoBuf;

namespace Assets.SCRIPTS.NETWORK.Packets
{
    [ProtoContract]
    public class BattleStatsUpdatePacket : ICustomPacket
    {
        public PacketTypes PacketType { get { return PacketTypes.Reserved14; } }

        [ProtoMember(1)]
        public int Attacker { get; set; }

        [ProtoMember(2)]
        public int Target { get; set; }
        
        [ProtoMember(3)]
        public int CooldownInSec { get; set; }       

    }
}

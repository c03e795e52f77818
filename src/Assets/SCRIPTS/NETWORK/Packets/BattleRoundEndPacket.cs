/*
 * Protobuf packet tagged Reserved9 (17) that reports whether the battle has finished, along with a
 * cooldown in seconds.
 */
using AlienServer.Common;
using AlienServer.Common.Events;
using ProtoBuf;

namespace Assets.SCRIPTS.NETWORK.Packets
{
    [ProtoContract(SkipConstructor = true)]
    public class BattleRoundEndPacket : ICustomPacket
    {
        public PacketTypes PacketType { get { return PacketTypes.Reserved9; } }

        [ProtoMember(1)]
        public bool IsBattleFinished { get; set; }

        [ProtoMember(2)]
        public int CooldownInSec { get; set; }       

    }
}

/*
 * Protobuf packet tagged Reserved8 (16) describing one explosion: the player id, the origin, a
 * source id, the target ids, a single damage value and effect ids.
 */
using AlienServer.Common;
using AlienServer.Common.Events;
using ProtoBuf;
using AlienServer.Common.Models;

namespace Assets.SCRIPTS.NETWORK.Packets
{
    [ProtoContract(SkipConstructor = true)]
    public class ExploDamagePacket : ICustomPacket
    {
        public PacketTypes PacketType { get { return PacketTypes.Reserved8; } }

        [ProtoMember(1)]
        public int PlayerId { get; set; }

        [ProtoMember(2)]
        public CustomVector3 Origin { get; set; }

        [ProtoMember(3)]
        public int ExploSource { get; set; }

        [ProtoMember(4)]
        public int[] TargetsID { get; set; }

        [ProtoMember(5)]
        public int Damage { get; set; }

        [ProtoMember(6)]
        public int[] Effects { get; set; }

        /// <summary>
        /// The arrays are stored by reference, so changing targetsId or effects after construction
        /// but before serialization changes what is sent. A null array is simply not written.
        /// </summary>
        public ExploDamagePacket(int playerId, CustomVector3 origin, int exploSource, int[] targetsId,
            int damage, int[] effects)
        {
            PlayerId = playerId;
            Origin = origin;
            ExploSource = exploSource;
            TargetsID = targetsId;
            Damage = damage;
            Effects = effects;
        }
    }
}

/*
 * Protobuf packet tagged ThrowGrenadePacket (9) describing a grenade throw by player, item, last
 * enemy in sight, origin and direction, plus a JustAnimate flag.
 */
using AlienServer.Common;
using AlienServer.Common.Events;
using AlienServer.Common.Models;
using ProtoBuf;

namespace Assets.SCRIPTS.NETWORK.Packets
{
    [ProtoContract(SkipConstructor = true)]
    public class ThrowGrenadePacket : ICustomPacket
    {
        public PacketTypes PacketType { get { return PacketTypes.ThrowGrenadePacket; } }

        [ProtoMember(1)]
        public int PlayerId { get; set; }

        [ProtoMember(2)]
        public bool JustAnimate { get; set; }

        [ProtoMember(3)]
        public int ItemID { get; set; }
        
        [ProtoMember(4)]
        public int LastEnemyInsightID { get; set; }

        [ProtoMember(5)]
        public CustomVector3 Origin { get; set; }

        [ProtoMember(6)]
        public CustomVector3 Direction { get; set; }

        /// <summary>
        /// Positional arguments follow this order, which differs from the field numbers. For
        /// example, lastEnemyInsightID is second here but is ProtoMember 4, so callers must match
        /// this signature rather than the member list.
        /// </summary>
        public ThrowGrenadePacket(int playerId, int lastEnemyInsightID, bool justAnimate, int itemID, CustomVector3 origin, CustomVector3 direction)
        {
            PlayerId = playerId;
            LastEnemyInsightID = lastEnemyInsightID;
            JustAnimate = justAnimate;
            ItemID = itemID;
            Origin = origin;
            Direction = direction;
        }
    }
}

/*
 * Protobuf packet tagged TakeCoverSlideMovePacket (29) that names a player, a cover and a waypoint
 * by network id only, with no positions. Like StopSlideMovePacket, it is internal.
 */
using AlienServer.Common;
using AlienServer.Common.Events;
using ProtoBuf;

namespace Assets.SCRIPTS.NETWORK.Packets
{
    [ProtoContract(SkipConstructor = true)]
    class TakeCoverSlideMovePacket : ICustomPacket
    {
        public PacketTypes PacketType { get { return PacketTypes.TakeCoverSlideMovePacket; } }

        [ProtoMember(1)]
        public int PlayerId { get; set; }

        [ProtoMember(2)]
        public int CoverNetId { get; set; }

        [ProtoMember(3)]
        public int WaypointNetId { get; set; }

        /// <summary>
        /// Each value is stored as given, and nothing here checks that the waypoint belongs to the
        /// cover.
        /// </summary>
        public TakeCoverSlideMovePacket(int playerId, int coverNetId, int waypointNetId)
        {
            PlayerId = playerId;
            CoverNetId = coverNetId;
            WaypointNetId = waypointNetId;
        }
    }
}

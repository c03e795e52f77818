/*
 * Protobuf packet tagged StopSlideMovePacket (28) with a player id, a position and a target index.
 * The class has no access modifier, so it is internal to its assembly.
 */
using AlienServer.Common;
using AlienServer.Common.Events;
using AlienServer.Common.Models;
using ProtoBuf;

namespace Assets.SCRIPTS.NETWORK.Packets
{
    [ProtoContract(SkipConstructor = true)]
    class StopSlideMovePacket : ICustomPacket
    {
        public PacketTypes PacketType { get { return PacketTypes.StopSlideMovePacket; } }

        [ProtoMember(1)]
        public int PlayerId { get; set; }

        [ProtoMember(2)]
        public CustomVector3 Position { get; set; }

        [ProtoMember(3)]
        public int TargetIndex { get; set; }

        public StopSlideMovePacket(int playerId, CustomVector3 position, int targetIndex)
        {
            PlayerId = playerId;
            Position = position;
            TargetIndex = targetIndex;
        }
    }
}

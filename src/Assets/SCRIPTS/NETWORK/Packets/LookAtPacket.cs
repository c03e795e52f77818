/*
 * Protobuf packet tagged LookAtPacket (3) pairing a player id with a look-at vector.
 * SkipConstructor lets protobuf-net build it without a parameterless constructor.
 */
using AlienServer.Common;
using AlienServer.Common.Events;
using ProtoBuf;
using AlienServer.Common.Models;

namespace Assets.SCRIPTS.NETWORK.Packets
{
    [ProtoContract(SkipConstructor = true)]
    public class LookAtPacket : ICustomPacket
    {
        public PacketTypes PacketType { get { return PacketTypes.LookAtPacket; } }

        [ProtoMember(1)]
        public int PlayerId { get; set; }

        [ProtoMember(2)]
        public CustomVector3 LookAtVector { get; set; }

        public LookAtPacket(int playerId, CustomVector3 lookAtVector)
        {
            PlayerId = playerId;
            LookAtVector = lookAtVector;
        }
    }
}

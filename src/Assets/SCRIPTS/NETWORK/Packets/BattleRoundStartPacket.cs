/*
 * Protobuf packet tagged Reserved11 (18) that carries an array of SpawnParameters for the round.
 */
using AlienServer.Common;
using AlienServer.Common.Events;
using AlienServer.Common.Models;
using ProtoBuf;

namespace Assets.SCRIPTS.NETWORK.Packets
{
    [ProtoContract]
    public class BattleRoundStartPacket : ICustomPacket
    {
        public PacketTypes PacketType { get { return PacketTypes.Reserved11; } }

        /// <summary>
        /// protobuf-net writes nothing for an empty array, so the receiver gets null rather than a
        /// zero-length array.
        /// </summary>
        [ProtoMember(1)]
        public SpawnParameters[] SpawnInfos { get; set; }
    }
}

/*
 * Protobuf contract describing one actor to spawn by its ids and a human flag. SpawnPacket carries
 * one of these and BattleRoundStartPacket carries an array.
 */
using ProtoBuf;

namespace AlienServer.Common.Models
{
    [ProtoContract]
    public class SpawnParameters
    {
        [ProtoMember(1)]
        public int actorId { get; set; }

        [ProtoMember(2)]
        public int spawnPoint { get; set; }

        [ProtoMember(3)]
        public bool isHuman { get; set; }

        [ProtoMember(4)]
        public int modelId { get; set; }
    }
}

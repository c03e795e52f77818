/*
 * Protobuf contract pairing a spawn point id and position with a move-to holder id and position.
 * The ProtoMember numbers, not the property order, fix the wire layout.
 */
using ProtoBuf;
using AlienServer.Common.Models;

namespace AlienServer.Common.Events.Spawn
{
    [ProtoContract()]
    public class SpawnHolder
    {
        [ProtoMember(1)]
        public int SpawnPointId { get; set; }

        [ProtoMember(2)]
        public CustomVector3 SpawnPoint { get; set; }

        [ProtoMember(3)]
        public int MoveToHolderId { get; set; }

        [ProtoMember(4)]
        public CustomVector3 MoveToHolder { get; set; }
    }
}

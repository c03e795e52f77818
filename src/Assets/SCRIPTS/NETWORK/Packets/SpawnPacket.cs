/*
 * Protobuf packet tagged SpawnPacket (30) that wraps one SpawnParameters. It declares no
 * constructor, so it is created empty and filled through SpawnInfo.
 */
using AlienServer.Common;
using AlienServer.Common.Events;
using AlienServer.Common.Models;
using ProtoBuf;

namespace Assets.SCRIPTS.NETWORK.Packets
{
    [ProtoContract(SkipConstructor =  true)]
    public class SpawnPacket: ICustomPacket
    {
        public PacketTypes PacketType { get { return PacketTypes.SpawnPacket; } }

        [ProtoMember(1)]
        public SpawnParameters SpawnInfo { get; set; }
    }
}

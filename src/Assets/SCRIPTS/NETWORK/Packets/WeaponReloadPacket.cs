/*
 * Protobuf packet tagged WeaponReloadPacket (7) that carries only the reloading player's id.
 * SkipConstructor lets protobuf-net create it without calling the constructor.
 */
using AlienServer.Common;
using AlienServer.Common.Events;
using ProtoBuf;
using AlienServer.Common.Models;

namespace Assets.SCRIPTS.NETWORK.Packets
{
    [ProtoContract(SkipConstructor = true)]
    public class WeaponReloadPacket : ICustomPacket
    {
        public PacketTypes PacketType { get { return PacketTypes.WeaponReloadPacket; } }

        [ProtoMember(1)]
        public int PlayerId { get; set; }

        public WeaponReloadPacket(int playerId)
        {
            PlayerId = playerId;
        }
    }
}

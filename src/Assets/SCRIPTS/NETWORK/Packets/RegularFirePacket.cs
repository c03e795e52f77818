/*
 * Protobuf packet tagged RegularFirePacket (4) describing one shot: the shooter's id, origin and
 * direction vectors, a target id and the damage.
 */
using AlienServer.Common;
using AlienServer.Common.Events;
using ProtoBuf;
using AlienServer.Common.Models;

namespace Assets.SCRIPTS.NETWORK.Packets
{
    [ProtoContract(SkipConstructor = true)]
    public class RegularFirePacket : ICustomPacket
    {
        public PacketTypes PacketType { get { return PacketTypes.RegularFirePacket; } }

        [ProtoMember(1)]
        public int PlayerId { get; set; }

        [ProtoMember(2)]
        public CustomVector3 Origin { get; set; }

        [ProtoMember(3)]
        public CustomVector3 Direction { get; set; }

        [ProtoMember(4)]
        public int TargetID { get; set; }

        [ProtoMember(5)]
        public int Damage { get; set; }

        /// <summary>
        /// The vectors are kept by reference, so mutating a CustomVector3 after construction also
        /// changes this packet. Because SkipConstructor is set, deserialization does not call this
        /// constructor.
        /// </summary>
        public RegularFirePacket(int playerId, CustomVector3 origin, 
            CustomVector3 direction, int targetId, int damage)
        {
            PlayerId = playerId;
            Origin = origin;
            Direction = direction;
            TargetID = targetId;
            Damage = damage;
        }
    }
}

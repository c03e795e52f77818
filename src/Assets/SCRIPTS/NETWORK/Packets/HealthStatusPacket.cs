/*
 * Protobuf packet tagged HealthStatusPacket (8) carrying a player's current hit points, armor and
 * dead flag.
 */
using AlienServer.Common;
using AlienServer.Common.Events;
using ProtoBuf;

namespace Assets.SCRIPTS.NETWORK.Packets
{
    [ProtoContract(SkipConstructor = true)]
    public class HealthStatusPacket : ICustomPacket
    {
        public PacketTypes PacketType { get { return PacketTypes.HealthStatusPacket; } }

        [ProtoMember(1)]
        public int PlayerId { get; set; }

        [ProtoMember(2)]
        public int CurrentHp { get; set; }

        [ProtoMember(3)]
        public int CurrentArmor { get; set; }

        [ProtoMember(4)]
        public bool IsDead { get; set; }

        /// <summary>
        /// Values are stored exactly as given. IsDead is not derived from currentHp, so hp 0 with
        /// isDead false is sent that way.
        /// </summary>
        public HealthStatusPacket(int playerId, int currentHp, int currentArmor, bool isDead)
        {
            PlayerId = playerId;
            CurrentHp = currentHp;
            CurrentArmor = currentArmor;
            IsDead = isDead;
        }
    }
}

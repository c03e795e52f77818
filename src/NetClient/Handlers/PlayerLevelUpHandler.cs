/*
 * Handles opcode 118: it reads the packet's currency into a PlayerLevelReward and raises
 * GameEvents.LevelUp, which LevelUpRewardClaimPanel subscribes to.
 */
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.MasterServer;

namespace NetClient.Handlers
{
    public class PlayerLevelUpHandler : BaseNetPacketHandler
    {
        public override int OpCode { get { return 118; } }

        public override void Handle(NetworkClient network, BasePacketType data)
        {
            NSPlayerLevelUp packet = data as NSPlayerLevelUp;
            var lvlUpList = new PlayerLevelReward();
            lvlUpList.ReadFrom(packet.Currency, true);
            // Raises the global level-up event that LevelUpRewardClaimPanel shows now or after the
            // menu loads.
            GameEvents.LevelUp(lvlUpList);
        }
    }
}

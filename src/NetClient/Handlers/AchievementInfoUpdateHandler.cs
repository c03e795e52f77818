/*
 * Handles the server's achievement update: it looks up the local achievement record by id, applies
 * the received data to it, and then raises the game-wide achievement event with the packet.
 */
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.MasterServer;

namespace NetClient.Handlers
{
    public class AchievementInfoUpdateHandler : BaseNetPacketHandler
    {
        public override int OpCode
        {
            get { return NetworkOpCode.NS_AchievementUpdate; }
        }

        public override void Handle(NetworkClient network, BasePacketType data)
        {
            NSAchievementUpdate achievementUpdate = (NSAchievementUpdate)data;

            var achievementInfo = Achievement.AchievementManager.Instance.GetAchievementInfo(achievementUpdate.Achievement.AchievementId);
            
            // The record is updated before the event fires, so listeners read the new values.
            achievementInfo.UpdateInfo(achievementUpdate.Achievement, true);
            
            GameEvents.AchievementUpdate(achievementUpdate);
        }
    }
}

/*
 * Ends a multiplayer battle when the server reports it finished. Every objective is marked
 * succeeded, the game and level are finished, the game server connection is closed, and the reward
 * panel receives the packet.
 */
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.GameServer;

namespace NetClient.Handlers
{
    public class BattleFinishedHandler : BaseNetPacketHandler
    {
        public override int OpCode { get { return NetworkOpCode.NS_BattleFinished; } }
        
        public override void Handle(NetworkClient network, BasePacketType data)
        {
            // Cast with as, so a packet of another type reaches the reward panel as null instead
            // of throwing here.
            NSBattleFinished packet = data as NSBattleFinished;
            
            ObjectiveController objectiveController = BattleController.Objectives;

            for (int i = 0; i < objectiveController.Objectives.Length; i++)
            {
                BattleController.Objectives.SetObjectiveStatus(i, ObjectiveStatus.Succeeded);
            }

            network.Game.FinishBattle();

            MainController.Instance.BattleController.ForceFinishLevel(true);
            network.GameServer.Disconnect();
            
            var panel = Gui.GuiController.Instance.GetPanel<Gui.Panels.MultiplayerRewardPanel>();
            panel.BattleFinished(packet);
        }
    }
}

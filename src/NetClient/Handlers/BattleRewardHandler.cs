/*
 * Handles a battle reward. For a PvP battle it credits the currency, signals the funds change and
 * fills the reward panel. OnReceive listeners hear about every reward packet, PvP or not.
 */
using Gui;
using Gui.Panels;
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.MasterServer;

namespace NetClient.Handlers
{
	public class BattleRewardHandler : BaseNetPacketHandler
	{
		public static GameEvent<GameEvents.NetworkPacketInfo> OnReceive = new GameEvent<GameEvents.NetworkPacketInfo>(false);
		
		public override int OpCode
		{
			get
			{
				return 117;
			}
		}
		
		public override void Handle(NetworkClient network, BasePacketType data)
		{						
			NSBattleReward packet = data as NSBattleReward;
			
			if (packet.Pvp)
			{				
				MainController.GameStates.Player.Funds.AddReward(new PlayerPureReward(packet.Currency));
				GameEvents.PlayerFundsChanged();

                var rewardPanel = GuiController.Instance.GetPanel<MultiplayerRewardPanel>();
                rewardPanel.BattleReward(packet);
				
				// The panel is shown at once only in the lobby with no level loading. Otherwise a
				// one-shot subscription shows it when the menu load completes.
				if (MainController.GameMode == GameMode.Lobby && !MainController.Instance.IsLevelLoading)
					rewardPanel.Show();
				else
				{
					GameEvents.OnMenuLoadComplete.Subscribe(GameEventFlag.OneCall,
						e => rewardPanel.Show());
				}
				
			}
			
			OnReceive.Invoke(new GameEvents.NetworkPacketInfo(packet));
		}
	}
}

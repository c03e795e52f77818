/*
 * Keeps the latest battle stats on the handler and on the network game. It then refreshes the
 * in-battle score table with them and asks the end-of-battle table to update.
 */
using Gui;
using Gui.Panels;
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.GameServer;
using NetClient.SharedTypes;
using UnityEngine;

namespace NetClient.Handlers
{
	
	public class BattleStatsHandler : BaseNetPacketHandler
	{
		/// <summary>
		/// Holds the latest stats received; each packet replaces it.
		/// </summary>
		private BattleStats m_LastInfo;
		
		public override int OpCode
		{
			get
			{
				return 20;
			}
		}
		
		public override void Handle(NetworkClient network, BasePacketType data)
		{
			m_LastInfo = (data as NSBattleStats).Stats;
			network.Game.LastBattleStats = m_LastInfo;

            var multiplayerTablePanel = GuiController.Instance.GetPanel<MultiplayerTablePanel>();
			multiplayerTablePanel.UpdateInfo(m_LastInfo);
			var endBattleTablePanel = GuiController.Instance.GetPanel<MultiplayerEndBattleTablePanel>();
			endBattleTablePanel.UpdateInfo();
		}
	}
}

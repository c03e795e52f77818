/*
 * Fills the PvP leaderboard table from the packet and enables the ratings button.
 */
using DummySwimmer;
using Gui;
using Gui.Mono;
using Gui.Panels;
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.MasterServer;
using UnityEngine;

namespace NetClient.Handlers
{
	public class TownLeaderbordHandler : BaseNetPacketHandler
	{
		public override int OpCode
		{
			get
			{
				return 120;
			}
		}

		public override void Handle(NetworkClient network, BasePacketType data)
		{
			var packet = data as NSLeaderbord;

		    var multiplayerPanel = GuiController.Instance.GetPanel<MultiplayerPanel>();
			var table = multiplayerPanel.PvpTable;

			multiplayerPanel.RatingsButton.enabled = true;

			// Rows are matched to positions by index. With 10 rows and 3 positions, rows 0–2 are
			// filled and rows 3–9 are hidden, and positions beyond the table's length are dropped.
			for (int i = 0; i < table.Count; ++i)
			{
				PvpTableItem item = table[i];
				if(i < packet.Positions.Count)
				{
					SharedTypes.LeaderbordPos position = packet.Positions[i];
					item.RankLabel.text = position.Rank.ToString();
					item.NameLabel.text = position.Nick;
					// Points are always shown as 0, while rank, name, wins and losses come from
					// the packet.
					item.PointsLabel.text = "0";
                    item.WinsLabel.text = position.Win.ToString();
                    item.LossesLabel.text = position.Lose.ToString();
					item.gameObject.SetActive(true);
				}
				else
				{
					item.gameObject.SetActive(false);
				}
					
			}
		}
	}
}

/*
 * Begins a battle. It fills the game's player list from the packet, then starts the battle for the
 * packet's mission id, and finally tells the reward panel that a battle has begun, in that order.
 */
using System;
using Gui.Panels;
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.GameServer;
using Gui;
using UnityEngine;
using Object = UnityEngine.Object;

namespace NetClient.Handlers
{
	/// <summary>
	/// Обработчик команды старта боя
	/// </summary>
	public class BattleStartInfoHandler : BaseNetPacketHandler
	{
		public override int OpCode
		{
			get
			{
				return 16;
			}
		}
		
		public override void Handle(NetworkClient network, BasePacketType data)
		{
			NSBattleStart packet = (NSBattleStart)data;

			network.Game.SetPlayersFrom(packet);
			network.Game.StartBattle(packet.MissionId);
			var rewardPanel = GuiController.Instance.GetPanel<MultiplayerRewardPanel>();
			rewardPanel.BattleStart();
		}
	}
}

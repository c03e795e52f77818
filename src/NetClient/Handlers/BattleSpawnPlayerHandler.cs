/*
 * Respawns one player. It looks the player up by client id, kills and unregisters the old
 * battle-player entry, registers the packet's new battle id and spawns it. For the local player it
 * also opens the HUD and unblocks fire input.
 */
using Gui;
using Gui.Panels;
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.GameServer;
using UnityEngine;

namespace NetClient.Handlers
{
	/// <summary>
	/// Обработчик спавна игрока
	/// </summary>
	public class BattleSpawnPlayerHandler : BaseNetPacketHandler
	{
		public override int OpCode
		{
			get
			{
				return 21;
			}
		}
		
		public override void Handle(NetworkClient network, BasePacketType data)
		{
			NSBattleSpawnPlayer packet = (NSBattleSpawnPlayer)data;

			NetPlayer player = null;
			if (!network.Game.Players.TryGetValue(packet.SpawnInfo.PlayerId, out player))
			{
				Debug.LogError("FatalError: cannot spawn player " + packet.SpawnInfo.PlayerId);
					return;
			}
			
			network.Game.Kill(player.BattlePlayerId, true);
			// Removal must use the old id before that id is overwritten, and Dictionary.Add below
			// throws if the new id is already registered.
			network.Game.BattlePlayers.Remove(player.BattlePlayerId);
			
			player.BattlePlayerId = packet.SpawnInfo.BattlePlayerId;
			network.Game.BattlePlayers.Add(player.BattlePlayerId, player);
			network.Game.Spawn(packet.SpawnInfo);

			if (player.Equals(MainController.Instance.Network.Game.MyPlayer))
			{
				GuiController.Instance.OpenPanel<HudPanel>(true, false);
				GuiController.Instance.InputManager.FireInputBlocked = false;
			}
		}
	}
}

/*
 * Starts a new round. It stores the respawn time and clears all players, while a coroutine shows
 * the countdown and waits. The coroutine then spawns everyone in the packet's spawn list, resets
 * the mission clock and finally opens the HUD and unblocks fire input.
 */
using System.Collections;
using System.Linq;
using Gui;
using Gui.Panels;
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.GameServer;
using UnityEngine;

namespace NetClient.Handlers
{
	public class BattleRoundStartHandler : BaseNetPacketHandler
	{
		public override int OpCode
		{
			get
			{
				return 18;
			}
		}
		
		public override void Handle(NetworkClient network, BasePacketType data)
		{
			var packet = (NSBattleRoundStart)data;
			MultiplayerDeathPanel.RespawnTime = packet.RespawnTime;
			// StartCoroutine runs Timer up to its first yield right away, so the countdown and
			// table resets happen before KillAll below.
			MainController.Instance.StartCoroutine(Timer((int)packet.StartDelay, network, packet));
			network.Game.KillAll(true);			
		}

		private IEnumerator Timer(int timeToStart, NetworkClient network, NSBattleRoundStart packet)
		{
			NetPlayer player = network.Game.MyPlayer;			
			// Single needs exactly one spawn entry for the local client and throws otherwise.
			var spawnInfo =	packet.SpawnInfo.Single(info => info.PlayerId == player.ClientId);

			var countdownPanel = GuiController.Instance.GetPanel<CountdownPanel>();
			countdownPanel.Show(timeToStart, packet.RoundNumber, spawnInfo.IsHuman ? NetPlayerRace.Human : NetPlayerRace.Alien);
            var tablePanel = GuiController.Instance.GetPanel<MultiplayerTablePanel>();
            tablePanel.NewRound();
            var endBattleTablePanel = GuiController.Instance.GetPanel<MultiplayerEndBattleTablePanel>();
            endBattleTablePanel.NewRound();
			// The wait is the start delay plus half a second: a delay of 3 spawns players after
			// 3.5 s.
			yield return new WaitForSeconds(timeToStart + 0.5f);

			NetworkGame game = network.Game;

			var infos = packet.SpawnInfo;

			// The battle-player mapping is rebuilt from the same list before Spawn is called for
			// each entry.
			game.SetBattlePlayersFrom(infos);

			for (int i = 0; i < infos.Count; i++)
				game.Spawn(infos[i]);

			var timerPanel = GuiController.Instance.GetPanel<TimerPanel>();
			timerPanel.SetFragLimit((int)packet.FragLimitPerTeam);
			
			BattleController.Objectives.Clear();
			BattleController.Objectives.SetMissionTime(packet.Duration);
			BattleController.Objectives.Resume();

			GuiController.Instance.OpenPanel<HudPanel>(true, false);
			
			GuiController.Instance.InputManager.FireInputBlocked = false;
		}
	}
}

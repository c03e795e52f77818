/*
 * Reacts to a kill report. It resolves the attacker, the victim and the weapon slot. If the local
 * player died, it shows the death panel and turns the camera toward the killer. Every kill, local
 * or not, is then added to the kill list and raised as a game event.
 */
using Gui;
using Gui.Panels;
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.GameServer;
using UnityEngine;

namespace NetClient.Handlers
{
	public class BattlePlayerKilledHandler : BaseNetPacketHandler
	{
		public override int OpCode
		{
			get
			{
				return 12;
			}
		}
		
		public override void Handle(NetworkClient network, BasePacketType data)
		{
			NSPlayerKilled packet = (NSPlayerKilled)data;
			NetPlayer attacker = network.Game.Players[packet.AttackerClientId];
			NetPlayer victim = network.Game.Players[packet.KilledClientId];

			ArmorySlot attackerSlot = Armory.Instance.GetSlotByNetId(packet.SlotId);
			// Body part code 1 marks a headshot.
			bool headshot = packet.BodyPart == 1;
			
			if (victim != null && victim.Equals(MainController.Instance.Network.Game.MyPlayer))
			{
				var deathPanel = GuiController.Instance.GetPanel<MultiplayerDeathPanel>();
				deathPanel.Show(attacker, attackerSlot, headshot);

				CameraController cam = MainController.Instance.CameraManager.MainCamera;
				cam.LookTo(attacker.LinkedCharacter.transform, Vector3.up * 1.7f, 1f, true); 
				float distance = (attacker.LinkedCharacter.transform.position - victim.LinkedCharacter.transform.position).magnitude;
				// The FOV shrinks with distance and is clamped between the sniper and default
				// values. With a default of 60, distance 10 gives 30, while distance 2 gives 150,
				// which clamps to 60.
				float autoFov = Mathf.Clamp(5 * cam.DefaultFov / distance, cam.SniperFov, cam.DefaultFov);
				cam.SetNewFov(autoFov, 2f);
				cam.IgnoreFovSetInvoke = true;
			}

			MultiplayerKillListPanel killList = GuiController.Instance.GetPanel<MultiplayerKillListPanel>();
			killList.AddMessage(attacker, victim, attackerSlot, headshot);

			GameEvents.NetworkPlayerDeath(attacker.LinkedCharacter, victim.LinkedCharacter, attackerSlot, headshot);
		}
	}
}

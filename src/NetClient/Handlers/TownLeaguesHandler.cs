/*
 * Hands the received league data to the multiplayer panel, which updates itself from the packet
 * through SetFromPacket.
 */
using Gui;
using Gui.Panels;
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.MasterServer;
using UnityEngine;

namespace NetClient.Handlers
{
	public class TownLeaguesHandler : BaseNetPacketHandler
	{
		public override int OpCode
		{
			get
			{
				return 122;
			}
		}

		public override void Handle(NetworkClient network, BasePacketType data)
		{
			var packet = data as NSLeagues;

		    var multiplayerPanel = GuiController.Instance.GetPanel<MultiplayerPanel>();
            multiplayerPanel.SetFromPacket(packet);
		}
	}
}

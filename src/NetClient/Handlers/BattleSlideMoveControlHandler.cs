/*
 * Passes slide-movement control data to the slide move system of the battle player the packet
 * names.
 */
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.GameServer;

namespace NetClient.Handlers
{
	public class BattleSlideMoveControlHandler : BaseNetPacketHandler
	{
		public override int OpCode
		{
			get
			{
				return 3;
			}
		}
		
		public override void Handle(NetworkClient network, BasePacketType data)
		{
			NSSlideMoveControl packet = (NSSlideMoveControl)data;
			NetworkGame game = network.Game;

			NetPlayer player = null;
			// Packets for an unknown battle player id are dropped, as are those whose player has
			// no linked character.
			if (!game.BattlePlayers.TryGetValue(packet.BattlePlayerId, out player))
				return;
			
			if (player.LinkedCharacter)
			{
				player.LinkedCharacter.PlayerSlideMoveSystem.RecvMoveControl(packet.SyncData);
			}
		}
	}
}

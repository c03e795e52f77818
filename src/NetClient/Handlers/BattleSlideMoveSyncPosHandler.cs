/*
 * Delivers a position sync to whichever movement systems the named battle player's character has:
 * slide, free or both.
 */
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.GameServer;

namespace NetClient.Handlers
{
	public class BattleSlideMoveSyncPosHandler : BaseNetPacketHandler
	{
		public override int OpCode
		{
			get
			{
				return 5;
			}
		}
		
		public override void Handle(NetworkClient network, BasePacketType data)
		{
			NSSlideMoveSyncPos packet = (NSSlideMoveSyncPos)data;
			NetworkGame game = network.Game;
			
			NetPlayer player = null;
			// An unknown battle player id ends handling silently, and a missing character or
			// movement system is skipped without a report.
			if (!game.BattlePlayers.TryGetValue(packet.BattlePlayerId, out player))
				return;
			
			
			if (player.LinkedCharacter)
			{
				if (player.LinkedCharacter.PlayerSlideMoveSystem)
					player.LinkedCharacter.PlayerSlideMoveSystem.RecvSyncPosControl(packet.SyncData);
				if (player.LinkedCharacter.PlayerFreeMoveSystem)
					player.LinkedCharacter.PlayerFreeMoveSystem.RecvSyncPosControl(packet.SyncData);
			}
		}
	}
}

/*
 * Forwards a look-at packet to the network game, which routes it to the battle player named by its
 * id.
 */
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.GameServer;

namespace NetClient.Handlers
{
	public class BattlePlayerLookAtHandler : BaseNetPacketHandler
	{
		public override int OpCode
		{
			get
			{
				return 7;
			}
		}
		
		public override void Handle(NetworkClient network, BasePacketType data)
		{
			NSPlayerLookAt packet = (NSPlayerLookAt)data;
			network.Game.RecvPacketForBattlePlayer(packet.BattlePlayerId, packet);
		}
	}
}

/*
 * Forwards a weapon-state packet to the network game, which routes it to the battle player named
 * by its id.
 */
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.GameServer;

namespace NetClient.Handlers
{
	public class BattlePlayerWeaponStateHandler : BaseNetPacketHandler
	{
		public override int OpCode
		{
			get
			{
				return 9;
			}
		}
		
		public override void Handle(NetworkClient network, BasePacketType data)
		{
			NSPlayerWeapon packet = (NSPlayerWeapon)data;
			network.Game.RecvPacketForBattlePlayer(packet.BattlePlayerId, packet);
		}
	}
}

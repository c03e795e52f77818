/*
 * Hands the server's health status packet to the game's RecvHealthStatus; the cast throws if a
 * packet of another type arrives.
 */
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.GameServer;

namespace NetClient.Handlers
{
    public class BattleHealthStatusHandler : BaseNetPacketHandler
    {
        public override int OpCode { get { return NetworkOpCode.NS_HealthStatus; } }
        
        public override void Handle(NetworkClient network, BasePacketType data)
        {
            NSHealthStatus health = (NSHealthStatus)data;
            
            network.Game.RecvHealthStatus(health);
        }
    }
}

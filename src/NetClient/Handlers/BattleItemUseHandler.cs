/*
 * Hands the server's item-use packet to the game's RecvItemUse; the cast throws if a packet of
 * another type arrives.
 */
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.GameServer;

namespace NetClient.Handlers
{
    public class BattleItemUseHandler : BaseNetPacketHandler
    {
        public override int OpCode { get { return NetworkOpCode.NS_ItemUse; } }
        
        public override void Handle(NetworkClient network, BasePacketType data)
        {
            NSItemUse useItem = (NSItemUse)data;
            
            network.Game.RecvItemUse(useItem);
        }
    }
}

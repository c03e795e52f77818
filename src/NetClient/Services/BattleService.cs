namespace NetClient.Services
{
    using Core;
    using Packets;
    using Packets.GameServer;

    /// <summary>
    /// Joins the battle on the game server that match-making found, and hands each packet the
    /// game server pushes to the packet handlers.
    /// </summary>
    public class BattleService
    {
        private readonly NetworkGameListener m_Game;

        public BattleService(NetworkGameListener game)
        {
            m_Game = game;
            m_Game.OnEventReceived += (data) =>
            {
                var packet = data as BasePacketType;
                if (packet != null)
                    m_Game.NetClient.HandlePacket(packet);
            };
        }

        public void Request()
        {
            m_Game.SendRequest(new NCJoinGame() { ClientId = m_Game.NetClient.ClientId, Token = m_Game.NetClient.BattleToken }, null, true);
        }
    }
}

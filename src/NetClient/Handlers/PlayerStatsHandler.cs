/*
 * Handles master server packet opcode 113 by reading it as NSSendStats and passing it to
 * ProfilePanel.SetFromPacket, which stores the PvP 2v2 entry and refreshes the profile labels.
 */
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.MasterServer;
using Gui;
using Gui.Panels;

namespace NetClient.Handlers
{
    public class PlayerStatsHandler : BaseNetPacketHandler
    {
        public override int OpCode
        {
            get { return 113; }
        }

        public override void Handle(NetworkClient network, BasePacketType data)
        {
            var stats = data as NSSendStats;
            var profilePanel = GuiController.Instance.GetPanel<ProfilePanel>();
            profilePanel.SetFromPacket(stats);
        }
    }
}

/*
 * Thin subclass of PhotonPeer that only passes its constructor arguments to the base class.
 */
using ExitGames.Client.Photon;

namespace NetClient.Core
{
    public class NetworkPeer : PhotonPeer
    {
		public NetworkPeer(ConnectionProtocol protocolType)
			: base(protocolType)
		{
		}

		public NetworkPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType)
			: base(listener, protocolType)
		{
		}
    }
}

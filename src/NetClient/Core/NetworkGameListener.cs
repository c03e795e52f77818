/*
 * Connects to the game server over UDP through a NetworkPeer and receives the peer's callbacks.
 * Init creates the peer and BattleService, Connect starts a connection, and Update must be called
 * every frame to service the peer. A connection counts as Connected only once encryption is
 * established; before that, and after any disconnect, SendRequest refuses to send. Requests that
 * want an answer get a one-byte code and a stored callback, which OnOperationResponse finds by
 * that code, calls once and then removes.
 */
namespace NetClient.Core
{
    using Handlers;
    using Services;
    using System.Collections.Generic;
    using ExitGames.Client.Photon;
    using UnityEngine;
    using NPacket = NetClient.Packets.BasePacketType;

    /// <summary>
    /// This listener for process events from Network Level Process.
    /// </summary>
    public sealed class NetworkGameListener : IPhotonPeerListener
    {
        public delegate void OnDebugOutputDelegate(DebugLevel level, string message);
        public delegate void OnEventReceivedDelegate(object data);
        public delegate void OnResponseReceivedDelegate(int returnCode, object data);
        public delegate void OnStatusChangedDelegate(StateType newState);

        public enum StateType
        {
            Disconnected = 0,
            Connected = 1,
        }

        private const byte NO_RESPONSE_CODE = 0; // special code for requests (packages) that do not need response

        /// <summary>
        /// Being a byte, it wraps from 255 to 0, and SendRequest then skips 0; a code reused while
        /// its earlier callback is still pending replaces that callback.
        /// </summary>
        private byte m_RequestCounter;
        private StateType m_State = StateType.Disconnected;

        /// <summary>
        /// Pending response callbacks by request code; Disconnect clears them without calling them.
        /// </summary>
        private Dictionary<byte, OnResponseReceivedDelegate> m_ResponseDict = new Dictionary<byte, OnResponseReceivedDelegate>();
        private NetworkPeer m_Peer;

        //##############################################################################################

        public event OnDebugOutputDelegate OnDebugOutputEvent;
        public event OnStatusChangedDelegate OnStateChanged;
        public event OnEventReceivedDelegate OnEventReceived;

        public StateType State
        {
            get
            {
                return m_State;
            }

            private set
            {
                // OnStateChanged fires only on a real change, so repeated Disconnect calls raise
                // it once.
                if (m_State != value)
                {
                    m_State = value;
                    if (OnStateChanged != null)
                        OnStateChanged(m_State);
                }
            }
        }

        public NetworkClient NetClient { get; private set; }
        public BattleService BattleService { get; private set; }

        //##############################################################################################

        public NetworkGameListener(NetworkClient netClient)
        {
            NetClient = netClient;
        }

        //##############################################################################################

        public void Init()
        {
            m_Peer = new NetworkPeer(this, ConnectionProtocol.Udp);
            m_Peer.DebugOut = DebugLevel.ALL;

            BattleService = new BattleService(this);

            OnStateChanged += delegate(StateType newState)
            {
                DebugReturn(DebugLevel.ALL, "NetClient state changed to: " + newState);
            };
        }

        public void Disconnect()
        {
            if (m_Peer.PeerState != PeerStateValue.Disconnected)
            {
                m_Peer.Disconnect();
                m_Peer.StopThread();
            }

            // The counter and pending callbacks are reset on every call, even when the peer was
            // already down.
            m_RequestCounter = 0;
            m_ResponseDict.Clear();

            State = StateType.Disconnected;
        }

        //##############################################################################################
        // Main functions
        public void Connect(string address, string token)
        {
            if (State != StateType.Disconnected)
            {
                // Any active link is dropped first.
                Disconnect();
            }

            // State stays Disconnected until OnStatusChanged sees encryption established.
            m_Peer.Connect(address, "GameServer");
        }

        public void Update()
        {
            m_Peer.Service();

            // While the peer reports Disconnected this runs every frame; the State setter keeps
            // OnStateChanged from repeating.
            if (m_Peer.PeerState == PeerStateValue.Disconnected)
            {
                Disconnect();
            }
        }

        //##############################################################################################
        // Sending requests to server.
        public bool SendRequest(NPacket packetData, OnResponseReceivedDelegate OnResponse = null, bool reliable = false, bool encrypt = true)
        {
            if (State == StateType.Disconnected)
            {
                Debug.LogWarning("NetworkMasterListener> Can not send packet: have no active connection. Packet: " + packetData);
                return false;
            }

            var requestDict = new Dictionary<byte, object>();
            // Parameter 1 carries the packet and parameter 0 carries the request code that the
            // server answers with.
            requestDict[1] = packetData;

            if (OnResponse == null)
                requestDict[0] = NO_RESPONSE_CODE;
            else
            {
                if (m_RequestCounter == NO_RESPONSE_CODE)
                    m_RequestCounter++; // makes sure we don't set a request code to NO_RESPONSE_CODE

                requestDict[0] = m_RequestCounter;
                m_ResponseDict[m_RequestCounter] = OnResponse;
                m_RequestCounter++;
            }

            // Sent as custom operation 0 on channel 0; the method returns the peer's result.
            return m_Peer.OpCustom(0, requestDict, reliable, 0, encrypt);
        }

        //##############################################################################################

        public void DebugReturn(DebugLevel level, string message)
        {
            if (OnDebugOutputEvent != null)
            {
                // Messages starting with "queue" are dropped; nothing is passed on unless someone
                // is subscribed.
                if (message.StartsWith("queue"))
                    return;
                OnDebugOutputEvent(level, message);
            }
        }

        public void OnOperationResponse(OperationResponse operationResponse)
        {
            byte operationCode = operationResponse.OperationCode;

            if (operationResponse.Parameters.Count < 1) // must at least have request no.
            {
                DebugReturn(DebugLevel.WARNING, string.Format("Received operation response with less params count then expected! Code: {0}", operationCode));
                return;
            }

            OnResponseReceivedDelegate responseDelegate;
            // Parameter 0 is the request code echoed back; a code with no stored callback,
            // including 0, is ignored.
            byte debugData = (byte)operationResponse.Parameters[0];
            if (m_ResponseDict.TryGetValue(debugData, out responseDelegate))
            {
                // Parameter 1, when present, is the response data; the callback is removed after
                // it runs.
                responseDelegate(operationResponse.ReturnCode, operationResponse.Parameters.Count > 1 ? operationResponse.Parameters[1] : null);
                m_ResponseDict.Remove(debugData);
            }
        }

        public void OnStatusChanged(StatusCode statusCode)
        {
            switch (statusCode)
            {
                case StatusCode.Connect:
                    // Encryption is requested right after connecting and requested again each time
                    // it fails to establish.
                    m_Peer.EstablishEncryption();
                    break;

                case StatusCode.EncryptionEstablished:
                    State = StateType.Connected;
                    break;

                case StatusCode.EncryptionFailedToEstablish:
                    m_Peer.EstablishEncryption();
                    break;

                case StatusCode.DisconnectByServer:
                case StatusCode.DisconnectByServerUserLimit:
                case StatusCode.DisconnectByServerLogic:
                case StatusCode.Disconnect:
                    // The game is told the battle ended; State itself turns Disconnected on the
                    // next Update, once the peer reports Disconnected.
                    NetClient.Game.RecvBattleDisconnect();
                    break;
            }
        }

        public void OnEvent(EventData photonEvent)
        {
            // Only parameter 1 of an event is passed on, and only when the event has at least two
            // parameters.
            if (OnEventReceived != null && photonEvent.Parameters.Count > 1)
            {
                OnEventReceived(photonEvent.Parameters[1]);
            }
        }

        //##############################################################################################
    }
}

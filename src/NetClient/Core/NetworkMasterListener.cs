/*
 * Connection layer for the master server, built on a Photon peer. It connects over UDP, sets up
 * encryption, and moves through the Disconnected, Connected and Authorized states, raising
 * OnStateChanged on each change. Init must run before Connect, Update or SendRequest: it creates
 * the peer, registers packet types for serialization, and builds the authentication and find-game
 * services. Update pumps the peer, resets local state once the peer reports it is disconnected,
 * and drives a nested ping loop that rates connection quality. Each request carries a one-byte
 * code, and responses are matched to stored callbacks by that code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using ExitGames.Client.Photon;
using NetClient.Packets.MasterServer;
using NetClient.Packets;
using NetClient.Services;
using NetClient.Packets.GameServer;
using NetClient.Core;

namespace NetClient.Core {
    public sealed class NetworkMasterListener : IPhotonPeerListener {
        
        /// <summary>
        /// Request code meaning no callback is waiting; SendRequest skips it when numbering
        /// requests, so a response with code 0 never matches a stored handler.
        /// </summary>
        private const byte NO_RESPONSE_CODE = 0;
        
        public enum StateType {
            Disconnected,
            Connected,
            Authorized
        }
        

        /// <summary>
        /// Pending response callbacks keyed by request code; an entry is removed when its response
        /// arrives, and all entries are dropped on Disconnect without being invoked.
        /// </summary>
        private Dictionary<byte, OnResponseDelegate> m_ResponseDict = new Dictionary<byte, OnResponseDelegate>();
        /// <summary>
        /// Next request code to hand out; being a byte, it wraps from 255 to 0 and then skips to 1,
        /// and a reused code overwrites any callback still stored under it.
        /// </summary>
        private byte m_RequestCounter;
        /// <summary>
        /// Set on the first successful authorization, so the game-state check in the auth handler
        /// runs once per listener and not on every reconnect.
        /// </summary>
        private bool m_GameStatesValidated;
        
        /// <summary>
        /// Created in the constructor, so ConnectionQuality and ConnectionDeltaTime can be read
        /// before Init.
        /// </summary>
        private PingPonger m_PingPonger;



        public delegate void OnStateChangedDelegate(StateType newState);
        public delegate void OnResponseDelegate(int returnCode, string debugMessage, object data);
        public delegate void OnEventReceivedDelegate(object data);
        public delegate void OnDebugOutputDelegate(DebugLevel level, string message);

        public event OnDebugOutputDelegate OnDebugOutput;
        public event OnStateChangedDelegate OnStateChanged;
        public event OnEventReceivedDelegate OnEventReceived;

        public ConnectionQuality ConnectionQuality { get { return m_PingPonger.Quality; } }
        public float ConnectionDeltaTime { get { return m_PingPonger.DeltaTime; } }

        private StateType m_State;
        public StateType State {
            get { return m_State; }
            private set {
                // Listeners are notified only on a real change; assigning the current state raises
                // no event.
                if (m_State != value) {
                    m_State = value;
                    if (OnStateChanged != null)
                    {
                        OnStateChanged.Invoke(m_State);
                    }
                }
            }
        }

        private NetworkPeer m_Peer;

        public NetworkClient NetClient { get; private set; }
        public FindGameService FindGameService { get; private set; }
        public AuthenticationService AuthService { get; private set; }

        public NetworkMasterListener(NetworkClient netClient)
        {
            NetClient = netClient;
            m_PingPonger = new PingPonger(this);
        }

        /// <summary>
        /// Registers one packet type with Photon's serializer by reflection. The type needs a
        /// public static CustomTypeId field, whose value is cast to byte. Static SerializeToBytes
        /// and Deserialize methods taking byte[] are optional; a missing one is passed as null.
        /// Without the field, GetField returns null and the call throws.
        /// </summary>
        private void RegisterCustomType(System.Type type)
        {
            int typeId = (int)type.GetField("CustomTypeId", BindingFlags.Static | BindingFlags.Public).GetValue(null);
            MethodInfo serializeMethodInfo = type.GetMethod("SerializeToBytes", new Type[] { typeof(byte[]) });
            SerializeMethod serializeMethod = serializeMethodInfo == null ? null : (SerializeMethod)Delegate.CreateDelegate(typeof(SerializeMethod), serializeMethodInfo);
            MethodInfo deserializeMethodInfo = type.GetMethod("Deserialize", new Type[] { typeof(byte[]) });
            DeserializeMethod deserializeMethod = deserializeMethodInfo == null ? null : (DeserializeMethod)Delegate.CreateDelegate(typeof(DeserializeMethod), deserializeMethodInfo);

            PhotonPeer.RegisterType(type, (byte)typeId, serializeMethod, deserializeMethod);
        }

        private void RegisterCustomTypes()
        {
            // Matches only classes whose direct base class is named BasePacketType; classes that
            // derive further down the hierarchy are not registered.
            var packetTypes = from t in Assembly.GetExecutingAssembly().GetTypes()
                              where t.BaseType != null && t.BaseType.Name == "BasePacketType"
                              select t;

            foreach (var packetType in packetTypes)
            {
                if (!packetType.IsAbstract)
                {
                    RegisterCustomType(packetType);
                }
            }
        }

        public void Init()
        {
            m_Peer = new NetworkPeer(this, ConnectionProtocol.Udp);
            m_Peer.DebugOut = DebugLevel.ALL;

            // Types are registered before any connection exists, so the payloads of the first
            // responses can be deserialized.
            RegisterCustomTypes();

            OnStateChanged += (StateType newState) => {
                DebugReturn(DebugLevel.ALL, "NetClient state changed to: " + newState.ToString());
            };

            AuthService = new AuthenticationService(this);
            // An Ok result while Connected promotes the state to Authorized; any other result, or
            // Ok arriving in another state, disconnects.
            AuthService.OnAuthResponseEvent += (Error result) => {
                DebugReturn(DebugLevel.ALL, string.Format("Auth result:{0}", result.ToString()));

                if (result == Error.Ok && State == StateType.Connected)
                {
                    if (!m_GameStatesValidated)
                    {
                        m_GameStatesValidated = true;

                        // On the first authorization only, if local game states failed to load, a
                        // fundsreset admin command is sent; this works because State is still
                        // Connected here.
                        if (MainController.GameStates.LoadFailed)
                        {
                            SendRequest(new NCSendAdminCommandLine() { CommandLine = "fundsreset" });
                        }
                    }
                    
                    State = StateType.Authorized;
                }
                else {
                    Disconnect();
                }
            };

            FindGameService = new FindGameService(this);
        }

        /// <summary>
        /// Can be called repeatedly. The peer is disconnected and its thread stopped only when it
        /// is not already disconnected. The counter, the pending callbacks and State are reset
        /// every time.
        /// </summary>
        public void Disconnect()
        {
            if (m_Peer.PeerState != PeerStateValue.Disconnected)
            {
                m_Peer.Disconnect();
                m_Peer.StopThread();
            }

            m_RequestCounter = 0;

            m_ResponseDict.Clear();

            State = StateType.Disconnected;
        }

        public void Connect()
        {
            // Always starts from a clean disconnect; a server type not listed below leaves the
            // listener disconnected.
            Disconnect();

            switch (MainController.BuildOptions.Server) {
                case BuildOptionsInfoContainer.ServerType.DEV: m_Peer.Connect("gs-dev.example:5055", "MasterServer"); return;
                case BuildOptionsInfoContainer.ServerType.PUBLIC: m_Peer.Connect("gs-main.example:5055", "MasterServer"); return;
                case BuildOptionsInfoContainer.ServerType.LOCAL: m_Peer.Connect("localhost:5055", "MasterServer"); return;
            }
        }

        public void Update()
        {
            // Service dispatches queued peer callbacks (OnStatusChanged, OnOperationResponse,
            // OnEvent) on the calling thread, so Update must be called regularly.
            m_Peer.Service();

            if (m_Peer.PeerState == PeerStateValue.Disconnected)
            {
                Disconnect();
            }

            m_PingPonger.Update();
        }

        /// <summary>
        /// Wraps a packet as a Request operation, with the packet under Data and a request code
        /// under Request. It returns false without sending while disconnected; otherwise it returns
        /// OpCustom's result. Example: with the counter at 255 and a callback, the request gets
        /// code 255 and the counter wraps to 0; the next request with a callback skips 0 and uses
        /// 1.
        /// </summary>
        public bool SendRequest(BasePacketType packetData, OnResponseDelegate OnResponse = null, bool reliable = true, bool encrypt = true) {

            if (State == StateType.Disconnected)
            {
                Debug.LogWarning("NetworkMasterListener> Can not send packet: have no active connection. Packet: "+packetData);
                return false;
            }

            Dictionary<byte, object> opParameters = new Dictionary<byte, object>();
            opParameters[(byte)ParameterCode.Data] = packetData;

            if (OnResponse == null)
            {
                opParameters[(byte)ParameterCode.Request] = NO_RESPONSE_CODE;
            }
            else
            {
                if (m_RequestCounter == NO_RESPONSE_CODE)
                {
                    m_RequestCounter++;
                }

                opParameters[(byte)ParameterCode.Request] = m_RequestCounter;
                m_ResponseDict[m_RequestCounter] = OnResponse;

                m_RequestCounter++;
            }

            return m_Peer.OpCustom((byte)NetworkOperationCode.Request, opParameters, reliable, 0, encrypt);
        }

        public void DebugReturn(DebugLevel level, string message)
        {
            if (OnDebugOutput != null)
            {
                // Messages starting with "queue" are dropped; with no subscriber, nothing is done
                // at all.
                if (message.StartsWith("queue")) {
                    return;
                }
                
                OnDebugOutput.Invoke(level, message);
            }
        }

        public void OnOperationResponse(OperationResponse operationResponse)
        {
            byte operationCode = operationResponse.OperationCode;

			// A Ping response with exactly one parameter goes to the ping loop and is not matched
			// against request callbacks.
			if (operationCode == (byte)NetworkOperationCode.Ping && operationResponse.Parameters.Count == 1) {
                m_PingPonger.RecvPing((byte)operationResponse.Parameters[(byte)ParameterCode.Request]);
				return;
			}

            if (operationResponse.Parameters.Count < 1)
            {
                DebugReturn(DebugLevel.WARNING, string.Format("Received operation response with less params count then expected! Code: {0}", operationCode));
            }
            else {
                OnResponseDelegate handler;

                byte requestCode = (byte)operationResponse.Parameters[(byte)ParameterCode.Request];
                if (m_ResponseDict.TryGetValue(requestCode, out handler))
                {
                    // The Data parameter is passed only when more than one parameter is present,
                    // otherwise null; the handler is removed after it runs, and responses with
                    // code 0 or an unknown code are dropped.
                    handler.Invoke(operationResponse.ReturnCode, operationResponse.DebugMessage, operationResponse.Parameters.Count > 1 ? operationResponse.Parameters[(byte)ParameterCode.Data] : null);
                    m_ResponseDict.Remove(requestCode);
                }
            }
        }

        public void OnStatusChanged(StatusCode statusCode)
        {
            switch (statusCode) {
                // State becomes Connected only once encryption is established, so SendRequest
                // starts working from then on; a failed encryption attempt is retried.
                case StatusCode.Connect: {
                    m_Peer.EstablishEncryption();
                    break;
                }
					
                case StatusCode.EncryptionEstablished: {
                    State = StateType.Connected;
                    break;
                }

                case StatusCode.EncryptionFailedToEstablish: {
                    m_Peer.EstablishEncryption();
                    break;
                }

                case StatusCode.DisconnectByServer:
                case StatusCode.DisconnectByServerUserLimit:
                case StatusCode.DisconnectByServerLogic:
                case StatusCode.Disconnect: {
                    // Any disconnect of the master connection also closes the game server
                    // connection.
                    NetClient.GameServer.Disconnect();

                    // Fires only when State is already Disconnected; otherwise the state change
                    // and its event come later from Update, which calls Disconnect once the peer
                    // state reads Disconnected.
                    if (OnStateChanged != null && State == StateType.Disconnected)
                    {
                        OnStateChanged.Invoke(StateType.Disconnected);
                    }

                    break;
                }
            }
        }

        public void OnEvent(EventData photonEvent) {
            // Packets are handled only while OnEventReceived has a subscriber and the event has
            // more than one parameter; without a subscriber, HandlePacket is not reached either.
            if (OnEventReceived != null) {
                
                    if (photonEvent.Parameters.Count>1) {
                        OnEventReceived.Invoke(photonEvent.Parameters[(byte)ParameterCode.Data]);

                        BasePacketType packet = photonEvent.Parameters[(byte)ParameterCode.Data] as BasePacketType;
                        if (packet != null)
                        {
                            NetClient.HandlePacket(packet);
                        }
                    }
            }
        }

		/// <summary>
		/// Measures round-trip time on the master connection. Once per second, while not
		/// Disconnected, it sends an unreliable, encrypted Ping tagged with a rolling one-byte
		/// generation. RecvPing then rates the reply.
		/// </summary>
		private class PingPonger
		{
			public const float SEND_DELAY = 1f;
			/// <summary>
			/// Seconds that quality is held at VeryBad after a reply carrying a stale generation.
			/// </summary>
			public const float RELAX_TIME = 3f;
			public ConnectionQuality Quality { get; private set; }
			/// <summary>
			/// Seconds between the latest ping send and its matching reply; 999 until a valid reply
			/// has been measured.
			/// </summary>
			public float DeltaTime { get; private set; }

			private NetworkMasterListener Host;

			private float LastSent;
			private float RelaxRelease;

			/// <summary>
			/// One dictionary is reused for every ping, so only the Request entry changes between
			/// sends.
			/// </summary>
			private Dictionary<byte, object> OpParameters = new Dictionary<byte, object>();
			public PingPonger(NetworkMasterListener host) {
				Host = host;
				Quality = ConnectionQuality.Offline;
				DeltaTime = 999;
			}


            /// <summary>
            /// Generation of the latest ping sent; being a byte, it wraps from 255 to 0.
            /// </summary>
            private byte LastGeneration=0;

			public void Update() {
				if (Host.State == StateType.Disconnected) {
					Quality = ConnectionQuality.Offline;
					return;
				}

				// Example: with LastSent at 10.0, a ping goes out on the first Update after 11.0,
				// and the generation is incremented before sending.
				if (Time.realtimeSinceStartup - LastSent > SEND_DELAY) {
					LastSent = Time.realtimeSinceStartup;
					SendPing(++LastGeneration);
				}
			}


			private void SendPing(byte gereration) {
				OpParameters[(byte)ParameterCode.Request] = gereration;
				Host.m_Peer.OpCustom((byte)NetworkOperationCode.Ping, OpParameters, false, 0, true);
			}

			public void RecvPing(byte generation) {
				// Reset first, so any reply rejected below leaves ConnectionDeltaTime at 999.
				DeltaTime = 999;

				// A reply with an older generation arrived after a newer ping was sent; quality
				// stays VeryBad until RELAX_TIME has passed.
				if (generation != LastGeneration) {
					RelaxRelease = Time.realtimeSinceStartup + RELAX_TIME;
					Quality = ConnectionQuality.VeryBad;
					return;
				}

				if (Time.realtimeSinceStartup < RelaxRelease) {
					Quality = ConnectionQuality.VeryBad;
					return;
				}

				Quality = ConnectionQuality.Offline;

				DeltaTime = Time.realtimeSinceStartup - LastSent;

				// Thresholds run from loosest to tightest, so the last match wins. Example: a 0.3
				// s round trip ends as Good, 2.0 s ends as Bad, and 5 s or more stays Offline.
				if (DeltaTime < 5) {
					Quality = ConnectionQuality.VeryBad;
				}

				if (DeltaTime < 2.5) {
					Quality = ConnectionQuality.Bad;
				}

				if (DeltaTime < 1.5) {
					Quality = ConnectionQuality.Normal;
				}

				if (DeltaTime < 0.5) {
					Quality = ConnectionQuality.Good;
				}
			}


		}


    }

}

// Stand-in for the Photon client library: the peer and its types, carried over a loopback TCP socket in Frames.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Only Udp exists here, while Photon's enum also offers Tcp and WebSocket protocols; the stub
    /// ignores the value anyway.
    /// </summary>
    public enum ConnectionProtocol { Udp }

    /// <summary>
    /// Photon's DebugLevel also has OFF, ERROR and INFO, which this stub leaves out.
    /// </summary>
    public enum DebugLevel : byte { WARNING = 2, ALL = 5 }

    /// <summary>
    /// Photon's enum also has a Disconnecting state, but this stub has none. Disconnect sets
    /// Disconnected at once, and only the status waits for Service.
    /// </summary>
    public enum PeerStateValue : byte { Disconnected, Connecting, Connected }

    public enum StatusCode
    {
        Connect, Disconnect, DisconnectByServer, DisconnectByServerUserLimit, DisconnectByServerLogic,
        EncryptionEstablished, EncryptionFailedToEstablish
    }

    public delegate byte[] SerializeMethod(object customObject);

    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    public interface IPhotonPeerListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnOperationResponse(OperationResponse operationResponse);
        void OnStatusChanged(StatusCode statusCode);
        void OnEvent(EventData photonEvent);
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters;
    }

    public class EventData
    {
        public Dictionary<byte, object> Parameters;
    }

    /// <summary>
    /// Whatever the protocol asked for, the peer speaks TCP to "host:port" (port 5055 when none is
    /// given). A thread of its own opens the socket and reads frames; Service() hands the statuses,
    /// responses and events to the listener on the caller's thread. The first Service() after Connect
    /// waits for the outcome of the connect, so that it comes at the same frame whatever the thread's
    /// timing. Encryption is not done: EstablishEncryption reports EncryptionEstablished.
    /// </summary>
    public class PhotonPeer
    {
        private const int DefaultPort = 5055;

        private readonly IPhotonPeerListener m_Listener;
        // Each entry comes from a socket (null for what the peer reports itself) and is a StatusCode,
        // a debug message or the body of a frame; entries of a socket that was closed meanwhile are dropped.
        private readonly ConcurrentQueue<(TcpClient from, object item)> m_Incoming = new ConcurrentQueue<(TcpClient, object)>();
        private volatile TcpClient m_Client;
        private ManualResetEventSlim m_Connecting;

        public DebugLevel DebugOut { get; set; }

        public PeerStateValue PeerState { get; private set; }

        public PhotonPeer(ConnectionProtocol protocolType)
            : this(null, protocolType)
        {
        }

        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType)
        {
            m_Listener = listener;
            DebugOut = DebugLevel.WARNING;
        }

        public static void RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            Frame.RegisterType(customType, code, serializeMethod, constructor);
        }

        public bool Connect(string serverAddress, string applicationName)
        {
            if (PeerState != PeerStateValue.Disconnected)
                return false;
            PeerState = PeerStateValue.Connecting;
            TcpClient client = new TcpClient();
            m_Client = client;
            ManualResetEventSlim connecting = m_Connecting = new ManualResetEventSlim();
            new Thread(() => Receive(client, connecting, serverAddress, applicationName)) { IsBackground = true }.Start();
            return true;
        }

        public void Disconnect()
        {
            if (PeerState == PeerStateValue.Disconnected)
                return;
            Close();
            m_Incoming.Enqueue((null, StatusCode.Disconnect));
        }

        /// <summary>
        /// Closes the socket without a status; its thread then ends.
        /// </summary>
        public void StopThread()
        {
            Close();
        }

        public bool EstablishEncryption()
        {
            if (PeerState != PeerStateValue.Connected)
                return false;
            m_Incoming.Enqueue((null, StatusCode.EncryptionEstablished));
            return true;
        }

        /// <summary>
        /// sendReliable, channelId and encrypt are ignored, and the frame goes onto the socket at
        /// once. Photon instead queues the operation and sends it on a later Service or
        /// SendOutgoingCommands call.
        /// </summary>
        public bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable, byte channelId, bool encrypt)
        {
            if (PeerState != PeerStateValue.Connected)
                return false;
            try
            {
                new Frame { Kind = Frame.Operation, Code = customOpCode, Parameters = customOpParameters }.Write(m_Client.GetStream());
                return true;
            }
            catch (IOException e)
            {
                Report(e.Message);
                return false;
            }
        }

        public void Service()
        {
            (TcpClient from, object item) next;
            if (m_Connecting != null)
                m_Connecting.Wait();
            while (m_Incoming.TryDequeue(out next))
            {
                if (next.from != null && next.from != m_Client)
                    continue;
                if (next.item is byte[] body)
                {
                    Frame frame = Frame.FromBytes(body);
                    if (frame.Kind == Frame.Response)
                        m_Listener.OnOperationResponse(new OperationResponse { OperationCode = frame.Code, ReturnCode = frame.ReturnCode, DebugMessage = frame.Message, Parameters = frame.Parameters });
                    else if (frame.Kind == Frame.Event)
                        m_Listener.OnEvent(new EventData { Parameters = frame.Parameters });
                }
                else if (next.item is string message)
                {
                    Report(message);
                }
                else
                {
                    StatusCode status = (StatusCode)next.item;
                    if (next.from != null)
                    {
                        if (status == StatusCode.Connect)
                            PeerState = PeerStateValue.Connected;
                        else
                            Close();
                    }
                    m_Listener.OnStatusChanged(status);
                }
            }
        }

        private void Report(string message)
        {
            if (DebugOut >= DebugLevel.WARNING)
                m_Listener.DebugReturn(DebugLevel.WARNING, message);
        }

        private void Close()
        {
            TcpClient client = m_Client;
            m_Client = null;
            if (client != null)
                client.Close();
            PeerState = PeerStateValue.Disconnected;
        }

        private void Receive(TcpClient client, ManualResetEventSlim connecting, string serverAddress, string applicationName)
        {
            bool connected = false;
            try
            {
                int colon = serverAddress.LastIndexOf(':');
                client.Connect(colon < 0 ? serverAddress : serverAddress.Substring(0, colon), colon < 0 ? DefaultPort : int.Parse(serverAddress.Substring(colon + 1)));
                NetworkStream stream = client.GetStream();
                new Frame { Kind = Frame.Init, Message = applicationName }.Write(stream);
                connected = true;
                m_Incoming.Enqueue((client, StatusCode.Connect));
                connecting.Set();
                byte[] body;
                while ((body = Frame.ReadBytes(stream)) != null)
                    m_Incoming.Enqueue((client, body));
            }
            catch (Exception e)
            {
                m_Incoming.Enqueue((client, e.Message));
            }
            m_Incoming.Enqueue((client, connected ? StatusCode.DisconnectByServer : StatusCode.Disconnect));
            connecting.Set();
        }
    }
}

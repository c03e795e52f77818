namespace NetClient.Services
{
    using Core;
    using Packets;
    using Packets.MasterServer;

    /// <summary>
    /// Logs in each time the master connection reaches Connected: it announces the protocol
    /// version, then sends the saved credentials and nick, and reports the server's answer.
    /// </summary>
    public class AuthenticationService
    {
        public delegate void OnAuthResponseDelegate(Error result);

        public event OnAuthResponseDelegate OnAuthResponseEvent;

        private readonly NetworkMasterListener m_Master;

        /// <summary>
        /// The id the master server gave this client at the last successful login; null before.
        /// </summary>
        public ulong? ClientId { get; private set; }

        public AuthenticationService(NetworkMasterListener master)
        {
            m_Master = master;
            m_Master.OnStateChanged += (newState) =>
            {
                if (newState == NetworkMasterListener.StateType.Connected)
                {
                    Request();
                }
            };
        }

        private void Request()
        {
            var player = MainController.GameStates.Player;
            m_Master.SendRequest(new NCProtoVersion() { Version = ProtoInfo.Version });
            m_Master.SendRequest(new NCConnectToMaster() { Login = player.NetworkLogin, Hash = player.NetworkPassword, Nick = player.Nick }, OnResponse);
        }

        private void OnResponse(int returnCode, string debugMessage, object data)
        {
            var reply = data as NSConnectToMaster;
            if (returnCode == (int)Error.Ok && reply != null)
            {
                ClientId = reply.ClientId;
                // The battle code knows the local player by this id.
                m_Master.NetClient.Game.MyPlayer.ClientId = reply.ClientId;
            }

            if (OnAuthResponseEvent != null)
            {
                OnAuthResponseEvent((Error)returnCode);
            }
        }
    }
}

namespace NetClient.Services
{
    using Core;
    using Packets.MasterServer;

    /// <summary>
    /// Puts the player into the master server's PvP queue (the 2x2 mode, the one the lobby offers)
    /// or takes it out. The server answers each request (Pending or None) before it pushes
    /// NSFindGame once the match is made (Found).
    /// </summary>
    public class FindGameService
    {
        public enum StateType
        {
            None,
            Pending,
            Found
        }

        public delegate void OnStateChangedDelegate(StateType newState);

        public event OnStateChangedDelegate OnStateChanged;

        private readonly NetworkMasterListener m_Master;
        private StateType m_State;

        public StateType State
        {
            get { return m_State; }
            private set
            {
                if (m_State != value)
                {
                    m_State = value;
                    if (OnStateChanged != null)
                        OnStateChanged(m_State);
                }
            }
        }

        /// <summary>
        /// The game server of the last match found, as "host:port", and the token to join it with.
        /// </summary>
        public string GameServerAddress { get; private set; }
        public string Token { get; private set; }

        public FindGameService(NetworkMasterListener master)
        {
            m_Master = master;
            m_Master.OnEventReceived += (data) =>
            {
                var found = data as NSFindGame;
                if (found != null)
                {
                    GameServerAddress = found.GameServerAddress;
                    Token = found.Token;
                    State = StateType.Found;
                }
            };
            // A lost master connection drops the player from the queue.
            m_Master.OnStateChanged += (newState) =>
            {
                if (newState == NetworkMasterListener.StateType.Disconnected)
                    State = StateType.None;
            };
        }

        public void Request(bool queueMe)
        {
            var packet = new NCFindGame() { QueueMe = queueMe, GameMode = (int)MultiplayerGameMode.TWO_VS_TWO };
            m_Master.SendRequest(packet, (returnCode, debugMessage, data) =>
            {
                if (returnCode == (int)Error.Ok)
                    State = queueMe ? StateType.Pending : StateType.None;
            });
        }
    }
}

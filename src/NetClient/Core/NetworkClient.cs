/*
 * Runs the client's networking as a Unity component that owns three parts: the battle state
 * (Game), the master server link and the game server link. It drives all three from Awake, Update,
 * FixedUpdate and OnApplicationQuit. Awake initializes them and wires the flow between them.
 * Master authorization triggers league and leaderboard requests, a found match connects the game
 * server, and that connection triggers the battle request. A coroutine keeps reconnecting to the
 * master while AutoConnect is set. Responses and packets are dispatched by packet type id through
 * one static handler table.
 */
namespace NetClient.Core
{
    using Handlers;
    using Packets;
    using Packets.MasterServer;
    using Services;
    using System.Collections;
    using UnityEngine;
    using MasterServer = NetworkMasterListener;
    using GameServer = NetworkGameListener;

    // Network Game Process needs NetworkClient to be in Unity scene
    public class NetworkClient : MonoBehaviour
    {
        public GameObject[] HumanSidePrefabs;
        public GameObject[] HumanEnemyPrefabs;
        public GameObject[] AlienSidePrefabs;
        public GameObject[] AlienEnemyPrefabs;

        public CharacterRelations AllyRelations;
        public CharacterRelations EnemyRelations;

        public bool Logging = true;
        public bool AutoConnect = true;

        /// <summary>
        /// Static, so one handler table is shared by every NetworkClient instance; both dispatch
        /// methods below look handlers up in it by packet type id.
        /// </summary>
        private static NetHandlerDictionary m_HandlersDictionary = new NetHandlerDictionary();
        private uint m_GenerationP = 1;
        public uint GenerationP
        {
            // Each read returns the current value and then advances it, so the first read gives 1
            // and the next gives 2; reading it only to inspect it also uses up a value.
            get { return m_GenerationP++; }
        }

        //##############################################################################################
        #region /* All ##### CLASSES ##### are here */
        public NetworkGame Game
        {
            get;
            private set;
        }

        public MasterServer MasterServer
        {
            get;
            private set;
        }

        public GameServer GameServer
        {
            get;
            private set;
        }

        public NetworkClient()
        {
            // The three parts get a back-reference to this client here, but their Init calls wait
            // for Awake; GameServer, for one, creates its peer only in Init, so Connect and Update
            // depend on Awake having run.
            Game = new NetworkGame(this);
            MasterServer = new MasterServer(this);
            GameServer = new GameServer(this);
        }
        #endregion ##### CLASSES - END #####

        //##############################################################################################

        public bool IsConnectedToMaster
        {
            get
            {
                return MasterServer.State == MasterServer.StateType.Authorized;
            }
        }

        public ulong ClientId
        {
            get
            {
                var tmp = MasterServer.AuthService.ClientId;
                // Gives 0 while the auth service holds no id.
                return tmp == null ? 0 : tmp.Value;
            }
        }

        public string BattleToken
        {
            get
            {
                return MasterServer.FindGameService.Token;
            }
        }

        //##############################################################################################

        private void Awake()
        {
            Application.runInBackground = true;
            Game.Init();

            MasterServer.Init();
            GameServer.Init();

            if (Logging)
            {
                MasterServer.OnDebugOutput += (level, message) => { Debug.Log("NetworkMaster: " + "(" + level + ") " + message); };
                GameServer.OnDebugOutputEvent += (level, message) => { Debug.Log("NetworkGame: " + "(" + level + ") " + message); };
            }

            // On every transition to Found this connects to the game server; the state handler is
            // subscribed once, so one Connected state sends one battle request.
            MasterServer.FindGameService.OnStateChanged += (findGameStatus) =>
            {
                Debug.Log("NetworkGame: " + "FindGame status set to: " + findGameStatus);
                if (findGameStatus == FindGameService.StateType.Found)
                {
                    GameServer.Connect(MasterServer.FindGameService.GameServerAddress, MasterServer.FindGameService.Token);
                    // Removing before adding keeps a single subscription, because removing a
                    // handler that is not subscribed does nothing.
                    GameServer.OnStateChanged -= OnGameServerStateChanged;
                    GameServer.OnStateChanged += OnGameServerStateChanged;
                }
            };

            // Leagues and the leaderboard are requested again on every new authorization, including
            // reconnects made by RepeatConnect.
            MasterServer.OnStateChanged += (newState) =>
            {
                if (newState == MasterServer.StateType.Authorized)
                {
                    MasterServer.SendRequest(new NCRequestLeagues(), HandlePacketByResponse, true, true);
                    MasterServer.SendRequest(new NCRequestLeaderbord(), HandlePacketByResponse, true, true);
                }
            };

            StartCoroutine(RepeatConnect());
        }

        private IEnumerator RepeatConnect()
        {
            // AutoConnect is read again after each wait, so clearing it ends the loop at the next
            // check; the first attempt happens at once because the check runs before the first
            // wait.
            while (AutoConnect)
            {
                if (MasterServer.State != MasterServer.StateType.Authorized)
                {
                    MasterServer.Connect();
                }

                // Waits through CoroutineUtilities.WaitForRealTime(15) before checking again.
                yield return CoroutineUtilities.WaitForRealTime(15);
            }
        }

        public void EnterBattleQueue()
        {
            // Outside the Authorized state the request is dropped without any notice;
            // ExitBattleQueue follows the same rule.
            if (IsConnectedToMaster)
            {
                MasterServer.FindGameService.Request(true);
            }
        }

        public void ExitBattleQueue()
        {
            if (IsConnectedToMaster)
            {
                MasterServer.FindGameService.Request(false);
            }
        }

        #region Core
        private void OnGameServerStateChanged(GameServer.StateType newState)
        {
            if (newState == GameServer.StateType.Connected)
            {
                GameServer.BattleService.Request();
            }
        }

        private void Update()
        {
            Game.Update();

            // Both listeners are serviced each frame after the game; GameServer.Update is where
            // its peer is serviced and where a lost connection is noticed.
            MasterServer.Update();
            GameServer.Update();
        }

        private void FixedUpdate()
        {
            Game.FixedUpdate();
        }

        private void OnApplicationQuit()
        {
            if (MasterServer != null)
            {
                MasterServer.Disconnect();
                GameServer.Disconnect();
            }
        }
        #endregion

        //##############################################################################################

        public void HandlePacketByResponse(int returnCode, string debugMessage, object data)
        {
            // Only a return code of 0 is dispatched; data that is not a BasePacketType, or whose
            // type id has no handler, is ignored.
            if (returnCode == 0)
            {
                var packet = data as BasePacketType;
                if (packet != null)
                {
                    var handler = m_HandlersDictionary.GetHandler(packet.GetCustomTypeId());
                    if (handler != null)
                        handler.Handle(this, packet);
                }
            }
        }

        public void HandlePacket(BasePacketType packet)
        {
            // There is no return code here, so every packet whose type has a registered handler is
            // handled.
            var handler = m_HandlersDictionary.GetHandler(packet.GetCustomTypeId());
            if (handler != null)
                handler.Handle(this, packet);
        }

        //##############################################################################################
    }
}

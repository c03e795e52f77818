/*
 * Holds the client-side state of a networked battle and turns server messages into scene actions.
 * Players are known in two ways: Players by client id, filled from the battle start message, and
 * BattlePlayers by per-battle byte id, built from the spawn list by looking each entry up in
 * Players, so SetPlayersFrom must run before SetBattlePlayersFrom. StartBattle loads the mission
 * level behind a loading panel and sends NCBattleLoaded once it has loaded, after which Spawn
 * places the own hero or a remote character. Item use, health and per-player packets are routed
 * through BattlePlayers, and FinishBattle or a lost connection kills and detaches everyone.
 */
namespace NetClient.Core
{
    using ArrayExtension;
    using Gui;
    using Gui.Panels;
    using Packets.GameServer;
    using Packets.MasterServer;
    using SharedTypes;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class NetworkGame
    {
        public const float GRENADE_DELAY_EXPLO = 3;

        private NetworkClient m_NetworkClient;

        public MultiplayerSettings MultiplayerSettings
        {
            get;
            private set;
        }

        public LevelSettings LevelSettings
        {
            get;
            private set;
        }

        /// <summary>
        /// SetPlayersFrom reuses this same object for the entry carrying our client id, so
        /// reference comparisons against it, as in Kill, can find the own player among
        /// BattlePlayers.
        /// </summary>
        public NetPlayer MyPlayer = new NetPlayer();
        /// <summary>
        /// Keyed by the battle id from the spawn list; Update, FixedUpdate and every Recv method
        /// look players up here, so a player missing from this table is ignored by all of them.
        /// </summary>
        public readonly Dictionary<byte, NetPlayer> BattlePlayers = new Dictionary<byte, NetPlayer>(4);
        /// <summary>
        /// Keyed by client id; SetBattlePlayersFrom maps spawn entries to players through this
        /// table.
        /// </summary>
        public readonly Dictionary<ulong, NetPlayer> Players = new Dictionary<ulong, NetPlayer>(4);

        /// <summary>
        /// Set by FinishBattle and cleared by StartBattle; RecvBattleDisconnect checks it so an
        /// already finished battle is not finished a second time.
        /// </summary>
        public bool Finished;
        public BattleStats LastBattleStats;

        public NetworkGame(NetworkClient networkClient)
        {
            m_NetworkClient = networkClient;
        }

        //##############################################################################################

        public void Init()
        {
            // Without a GuiController instance the multiplayer start action stays unhooked, and
            // JoinGame is not reached from the GUI.
            if (GuiController.Instance)
            {
                GuiController.Instance.MultiplayerStartAction = JoinGame;
            }
        }

        //##############################################################################################

        public void Update()
        {
            foreach (var player in BattlePlayers.Values)
            {
                player.Update();
            }
        }

        public void FixedUpdate()
        {
            foreach (var player in BattlePlayers.Values)
            {
                player.FixedUpdate();
            }
        }

        public void KillAll(bool silence = true)
        {
            // Taken before anything is destroyed, using Unity's object truth test, so a missing or
            // destroyed character gives null and is skipped below.
            GameObject mainChar = MyPlayer.LinkedCharacter ? MyPlayer.LinkedCharacter.gameObject : null;

            // Silent mode raises OnDeath with empty info and removes bodies at once, sending AI
            // characters back to their pools; the other mode calls Kill on each character's
            // characteristics and removes only the own character, so AI bodies stay in the scene.
            if (silence)
            {
                if (mainChar)
                {
                    MyPlayer.LinkedCharacter.OnDeath.Invoke(GameEvents.ZeroInfo);
                    UnityEngine.Object.Destroy(mainChar);
                }

                foreach (var ai in CharacterManager.Merged)
                {
                    ai.OnDeath.Invoke(GameEvents.ZeroInfo);
                    ai.OwnerPool.Despawn(ai.transform);
                }
            }
            else
            {
                if (mainChar)
                {
                    MyPlayer.LinkedCharacter.CharacteristicsController.Kill();
                    UnityEngine.Object.Destroy(mainChar);
                }

                foreach (var ai in CharacterManager.Merged)
                {
                    ai.CharacteristicsController.Kill();
                }
            }
        }

        /// <summary>
        /// Returns without effect for an unknown battle id or for a player with no linked
        /// character.
        /// </summary>
        public void Kill(byte battlePlayerId, bool silence = true)
        {
            NetPlayer player = null;
            if (!BattlePlayers.TryGetValue(battlePlayerId, out player))
                return;
            if (!player.LinkedCharacter)
                return;

            bool isMyself = MyPlayer == player;
            // Only the own character is destroyed outright; any other character is handled through
            // its owner pool.
            var linkedCharGameObject = isMyself ? MyPlayer.LinkedCharacter.gameObject : null;

            // In silent mode a remote character is returned to its owner pool; in the other mode
            // it is only killed and left in place.
            if (silence)
            {
                player.LinkedCharacter.OnDeath.Invoke(GameEvents.ZeroInfo);
                if (linkedCharGameObject)
                    UnityEngine.Object.Destroy(linkedCharGameObject);
                else
                    player.LinkedCharacter.OwnerPool.Despawn(player.LinkedCharacter.transform);
            }
            else
            {
                player.LinkedCharacter.CharacteristicsController.Kill();
                if (linkedCharGameObject)
                    UnityEngine.Object.Destroy(linkedCharGameObject);
            }
        }

        public void FinishBattle()
        {
            Finished = true;

            // Uses the silent default, so characters vanish with empty death info before the
            // players are detached from them.
            KillAll();

            foreach (var player in BattlePlayers)
            {
                player.Value.Detach();
            }

            GameEvents.ItemsChanged();
        }

        public void RecvItemUse(NSItemUse info)
        {
            NetPlayer player = null;
            if (!BattlePlayers.TryGetValue(info.BattlePlayerId, out player))
                return;
            // An unknown slot id, or a slot that is not an ArmorySlotItem, ends the method.
            var comp = Armory.Instance.GetSlotByNetId(info.SlotId) as ArmorySlotItem;
            if (!comp)
                return;

            // Only characters driven by an AICharacterController can act out the item use.
            var initiator = player.LinkedCharacter as AICharacterController;
            if (!initiator)
                return;

            ItemEnum itemType = comp.ItemTemplate.ItemType;
            // Switches on itemType.BaseType(); any base type other than the three cases below does
            // nothing.
            switch (itemType.BaseType())
            {
                case ItemEnum.AID_KIT:
                    {
                        MainController.Instance.EffectsController.Launch(DamageType.HEAL, initiator.transform, 2);
                    }
                    break;

                case ItemEnum.GRENADE:
                case ItemEnum.MOLOTOV:
                    {
                        // Look-at weight and IK are released so the throw animation can play; the
                        // muzzle position is sampled now, when the message arrives.
                        initiator.AnimationController.SetLookAtWeight(0);
                        initiator.AnimationController.ReleaseIK();
                        initiator.AnimationController.LockIK(2);

                        Vector3 muzzle = initiator.WeaponController.CurrentWeapon.WeaponScript.MuzzleFlashTransform.position;
                        initiator.AnimationController.ThrowGrenade();
                        // The throw fires when the animation raises OnThrowEvent, aiming from the
                        // sampled muzzle toward the aim point at that later moment; the handler
                        // clears itself so it runs once per throw.
                        initiator.OnThrowEvent = () =>
                        {
                            var ray = new Ray(muzzle, initiator.GetAimPoint() - muzzle);
                            initiator.WeaponController.ThrowGrenade(ray, null);

                            initiator.OnThrowEvent = null;
                        };
                    }
                    break;
            }
        }

        public void RecvBattleDisconnect()
        {
            // Runs whether or not the battle has already finished.
            MainController.Instance.BattleController.ForceFinishLevel(false);
            if (!Finished)
            {
                GUICommonGodVoice.ShowText("Connection lost!", 5);
                // The players leave the battle as at its finish, so their monitors stop sending.
                FinishBattle();
            }
            // The HUD returns to the menu in both cases.
            GuiController.Instance.GetPanel<HudPanel>().ToMenuAction();
        }

        public void RecvHealthStatus(NSHealthStatus info)
        {
            NetPlayer player = null;
            if (!BattlePlayers.TryGetValue(info.BattlePlayerId, out player))
                return;

            if (player.LinkedCharacter)
            {
                // Only the health value is applied, with 0 as the second argument; players without
                // a character are skipped.
                player.LinkedCharacter.CharacteristicsController.SetNetworkHealthStatus(info.HealthLeft, 0);
            }
        }

        public void RecvPacketForBattlePlayer(byte battlePlayerId, NetClient.Packets.BasePacketType packet)
        {
            NetPlayer player = null;
            if (!BattlePlayers.TryGetValue(battlePlayerId, out player))
                return;
            // Packets for unknown battle ids are dropped.
            player.RecvPacket(packet);
        }

        //##############################################################################################

        public void SendItemUse(InventoryObject inventoryObject)
        {
            // Nothing is sent unless the game server is Connected, which happens only after
            // encryption is set up; items with no armory slot are skipped as well.
            if (m_NetworkClient.GameServer.State == NetworkGameListener.StateType.Connected)
            {
                var itemSlot = Armory.Instance.GetItemSlot(inventoryObject.ItemObject);
                if (itemSlot)
                {
                    // Without a response callback the request carries the no-response code; it
                    // goes out reliable and encrypted.
                    m_NetworkClient.GameServer.SendRequest(new NCItemUse() { SlotId = itemSlot.NetSlotId }, null, true, true);
                }
            }
        }

        public void SetPlayersFrom(NSBattleStart info)
        {
            // BattlePlayers is emptied as well because its entries are filled only later, by
            // SetBattlePlayersFrom.
            BattlePlayers.Clear();
            Players.Clear();

            for (int i = 0; i < info.Players.Count; i++)
            {
                var safeData = info.Players[i];
                // Reusing MyPlayer keeps its identity across battles.
                var battlePlayer = safeData.Id == MyPlayer.ClientId ? MyPlayer : new NetPlayer();
                battlePlayer.BattlePlayerId = 0; // no BattlePlayerId for now, will be assigned later
                battlePlayer.ClientId = safeData.Id;
                battlePlayer.Name = safeData.Nick;
                battlePlayer.TeamID = safeData.Team;

                battlePlayer.PrimaryWeaponId = safeData.PrimaryWeaponId;
                battlePlayer.SecondaryWeaponId = safeData.SecondaryWeaponId;
                battlePlayer.MaxArmor = safeData.MaxArmor;
                battlePlayer.MaxHealth = safeData.MaxHealth;

                // Dictionary.Add throws on a repeated client id, which stops the loop and leaves
                // the later players out.
                Players.Add(battlePlayer.ClientId, battlePlayer);
            }
        }

        public void SetBattlePlayersFrom(List<PlayerSpawnInfo> info)
        {
            BattlePlayers.Clear();

            for (int i = 0; i < info.Count; i++)
            {
                var battlePlayerInfo = info[i];
                NetPlayer battlePlayer = null;
                // The client id must already be in Players, as set by SetPlayersFrom; unknown ids
                // are logged and skipped.
                if (!Players.TryGetValue(battlePlayerInfo.PlayerId, out battlePlayer))
                {
                    Debug.LogError("FatalError: player " + battlePlayerInfo.PlayerId + " lost!");
                    continue;
                }

                // The id is stored before it is checked, so a player given 0 keeps 0 and stays out
                // of BattlePlayers; for example, an entry with PlayerId 7 and BattlePlayerId 2
                // sets Players[7].BattlePlayerId to 2 and adds that player as BattlePlayers[2].
                battlePlayer.BattlePlayerId = battlePlayerInfo.BattlePlayerId;
                if (battlePlayerInfo.BattlePlayerId == 0)
                {
                    Debug.LogError("FatalError: battle player ID cannot be zero! (for " + battlePlayerInfo.PlayerId + ")");
                    continue;
                }

                // A repeated battle id makes Add throw.
                BattlePlayers.Add(battlePlayer.BattlePlayerId, battlePlayer);
            }
        }

        public void Spawn(PlayerSpawnInfo info)
        {
            // Compares client ids, so our own id spawns the main hero and any other id spawns a
            // remote character.
            if (info.PlayerId == MyPlayer.ClientId)
            {
                SpawnMainHero(info);
            }
            else
            {
                SpawnAICharacter(info);
            }
        }

        public void StartBattle(int missionId)
        {
            Finished = false;
            // Settings are first read from the mission's scenario object so they exist while
            // loading; the level-load handler below replaces them with the loaded level's own
            // settings.
            var LevelObject = StaticData.Instance.LevelObjectData.GetLevelObjectByMissionId(missionId);
            MultiplayerSettings = LevelObject.Scenario.GetComponent<MultiplayerSettings>();
            LevelSettings = LevelObject.Scenario.GetComponent<LevelSettings>();

            // Subscribed before loading starts so the completion is caught; once the level is
            // loaded, the game server is told with NCBattleLoaded.
            GameEvents.OnLevelLoadComplete.Subscribe(GameEventFlag.BattleOneCall, (GameEvents.LevelSettingsInfo e) =>
            {
                LevelSettings = e.Settings;
                MultiplayerSettings = e.Settings.GetComponentInChildren<MultiplayerSettings>();
                m_NetworkClient.GameServer.SendRequest(new NCBattleLoaded(), null, true, true);
            });

            var loadingScreenPanel = GuiController.Instance.GetPanel<PvPLoadingScreenPanel>();
            // The level load starts only after the loading panel has shown, which is why Show is
            // called after this subscription.
            loadingScreenPanel.PostShowEvent.Subscribe(GameEventFlag.BattleOneCall, (e) =>
            {
                MainController.Instance.NetworkLoadLevel(LevelObject, 0.1f, GameMode.DeathMatch);
            });
            loadingScreenPanel.Show();
        }

        public void SendSinglePlayerMissionStart(uint missionId)
        {
            m_NetworkClient.MasterServer.SendRequest(new NCBattlePvEBegin() { MissionId = missionId }, null, true, true);
        }

        public void SendSinglePlayerMissionEnd(uint missionId, bool mainTaskSucceded, bool playerIsAlive, LevelStatistics currentStats)
        {
            var desc = new BattlePvEResultDescriptor()
            {
                Dificulty = (byte)MainController.GameStates.Levels.LevelActiveDatabase,
                GameMode = (byte)MainController.GameMode,
                IsWinSuggested = mainTaskSucceded,
                IsPlayerAlive = playerIsAlive,
                Objectives = new List<bool>(currentStats.FinishedObjectives)
            };

            var itemsList = new List<BattlePlayerItemUsed>();
            // ItemsUsed is indexed by ItemEnum value, so index i stands for item (ItemEnum)i; zero
            // counts are left out.
            for (int i = 0; i < currentStats.ItemsUsed.GetLength(); i++)
            {
                if (currentStats.ItemsUsed[i] > 0)
                {
                    var usedItem = new BattlePlayerItemUsed();
                    // The cast to byte keeps only the low eight bits, so 300 uses would be sent as
                    // 44.
                    usedItem.Count =  (byte)currentStats.ItemsUsed[i];
                    usedItem.ItemId = Armory.Instance.GetItemSlot((ItemEnum)i).NetSlotId;
                    itemsList.Add(usedItem);
                }
            }

            var stats = new BattlePvEStats
            {
                EnemyKills = (uint)currentStats.EnemyKills,
                HeadShots = (uint)currentStats.HeadShootKills,
                MissionTimeInSec = (uint)currentStats.FinishedTime,
                ItemsUsed = itemsList
            };

            // The response goes through the client's packet handlers.
            m_NetworkClient.MasterServer.SendRequest(new NCBattlePvEEnd() { MissionId = missionId, Descriptor = desc, Stats = stats }, m_NetworkClient.HandlePacketByResponse, true, true);
        }

        //##############################################################################################

        private void JoinGame()
        {
            // Equipped weapons are sent before joining the queue; EnterBattleQueue does nothing
            // while the master server is not authorized.
            Armory.Instance.NetSendEquippedWeapons(null);
            m_NetworkClient.EnterBattleQueue();
        }

        private void SpawnMainHero(PlayerSpawnInfo info)
        {
            int spawnId = info.SpawnId;
            // SpawnId indexes the level's spawner list directly.
            CustomSpawner neededSpawner = MultiplayerSettings.Spawners[spawnId];
            neededSpawner.CustomActivate = true;

            LevelSettings.PlayerSpawn = neededSpawner.transform;
            // The first wave is sent to the spawner's start cover.
            LevelSettings.Waves[0].MoveToBeforeStart = neededSpawner.Rule.StartCover;
            Debug.Log("Main character spawn at: " + neededSpawner);

            // Any previous main character is killed and destroyed before a new one is created.
            if (CharacterManager.Player != null)
            {
                CharacterManager.Player.CharacteristicsController.Kill();
                UnityEngine.Object.Destroy(CharacterManager.Player.gameObject);
            }

            GameObject[] playerSidePrefabs;
            if(info.IsHuman)
            {
                playerSidePrefabs = m_NetworkClient.HumanSidePrefabs;
                MyPlayer.Race = NetPlayerRace.Human;
            }
            else
            {
                playerSidePrefabs = m_NetworkClient.AlienSidePrefabs;
                MyPlayer.Race = NetPlayerRace.Alien;
            }
            // Only the first prefab of the chosen side is used.
            MainController.Instance.BattleController.NetworkCreatePlayer(playerSidePrefabs[0], MyPlayer);

            if (MultiplayerSettings.DisableXLimitForCam)
            {
                var cam = CharacterManager.Player.CameraController;
                // Opens the camera's X rotation to the full -180 to 180 range when the settings
                // ask for it.
                cam.MinXRotation = -180;
                cam.MaxXRotation = 180;
            }
        }

        private void SpawnAICharacter(PlayerSpawnInfo info)
        {
            NetPlayer player = null;
            // The lookup uses the battle id, while the log below prints the client id.
            if (!BattlePlayers.TryGetValue(info.BattlePlayerId, out player))
            {
                Debug.LogError("NetworkGame: can't find player. ID = " + info.PlayerId);
                return;
            }
            if (!player)
                return;
            // A still active character of this player is killed first.
            if (player.LinkedCharacter && player.LinkedCharacter.isActiveAndEnabled)
                player.LinkedCharacter.CharacteristicsController.Kill();

            var multiplayerSettings = MultiplayerSettings;
            CustomSpawner neededSpawner = multiplayerSettings.Spawners[info.SpawnId];
            Debug.Log("AI character spawn at: " + neededSpawner);
            // The spawner's rule takes the spawner's own WayPoint as spawn point and, below, the
            // first enemy prefab of the race as template before the network spawn.
            neededSpawner.Rule.SpawnPoint = neededSpawner.GetComponent<WayPoint>();

            GameObject[] aiCharacterPrefabs;
            if (info.IsHuman)
            {
                aiCharacterPrefabs = m_NetworkClient.HumanEnemyPrefabs;
                player.Race = NetPlayerRace.Human;
            }
            else
            {
                aiCharacterPrefabs = m_NetworkClient.AlienEnemyPrefabs;
                player.Race = NetPlayerRace.Alien;
            }

            neededSpawner.Rule.EnemyTemplate = aiCharacterPrefabs[0].GetComponent<AICharacterController>();
            SpawnSequenceController.NetworkSpawn(m_NetworkClient, player, neededSpawner.Rule);
        }
    }
}

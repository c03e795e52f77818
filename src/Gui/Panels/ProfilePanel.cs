/*
 * Shows the player's name, a PvP 2v2 statistics group and a PvE statistics group, and handles
 * renaming. Each stat label is paired in one dictionary with a function that formats its current
 * text, so UpdateLabel refreshes every label by rerunning its function. PvE values are read from
 * local game state, while PvP values come from the ModeStats record in m_PVP2V2Stats, which
 * SetFromPacket replaces when a stats response arrives. Each time the panel is about to show, the
 * labels refresh from the values held and a fresh stats request goes to the master server.
 */
using NetClient;
using NetClient.Core;
using NetClient.Packets.MasterServer;
using NetClient.SharedTypes;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gui.Panels
{
    public class ProfilePanel : BasePanel
    {
        public UIButton CloseButton;
        public UILabel PVPStatsLabel;
        public UILabel PVPMatchesLabel;

        public GameObject PVP2V2StatsParent;
        public GameObject PVEStatsParent;

        public UILabel PlayerNameLabel;
        public UIButton RenameButton;

        /// <summary>
        /// Keyed by label, so adding the same label twice throws; Initialize must run only once.
        /// </summary>
        private Dictionary<UILabel, Func<string>> m_StatsInfoDictionary = new Dictionary<UILabel, Func<string>>();
        /// <summary>
        /// Starts as a default ModeStats, so the labels can be formatted before any server
        /// response.
        /// </summary>
        private ModeStats m_PVP2V2Stats = new ModeStats();

        public override void Initialize()
        {
            base.Initialize();

            var states = MainController.GameStates;

            m_StatsInfoDictionary.Add(PVPStatsLabel, () => Translator.Get("profile\\pvp_stats"));
            m_StatsInfoDictionary.Add(PVPMatchesLabel, () => string.Format("{0}: {1}", Translator.Get("profile\\total_matches"), m_PVP2V2Stats.Win + m_PVP2V2Stats.Lose));

            CreateStatLabelGroup(PVP2V2StatsParent,
                () =>
                {
                    // Shows "-" when no league matches the current rank.
                    var league = StaticData.Instance.LeaguesData.GetLeagueByRank(m_PVP2V2Stats.Rank);
                    return string.Format("{0}: {1}", Translator.Get("menu\\league"), league != null ? league.LeagueName : "-");
                },
                () => string.Format("{0}: {1}", Translator.Get("profile\\rank"), m_PVP2V2Stats.Rank),
                () => string.Format("{0}: {1}", Translator.Get("profile\\kills"), m_PVP2V2Stats.Kill),
                () => string.Format("{0}: {1}", Translator.Get("profile\\deaths"), m_PVP2V2Stats.Death),
                () => string.Format("{0}: {1}", Translator.Get("profile\\kd_ratio"), ((float)m_PVP2V2Stats.Kill / Mathf.Max(1, m_PVP2V2Stats.Death)).ToString("F")),
                () => string.Format("{0}: {1}", Translator.Get("profile\\wins"), m_PVP2V2Stats.Win),
                () => string.Format("{0}: {1}", Translator.Get("profile\\loses"), m_PVP2V2Stats.Lose),
                () => string.Format("{0}: {1}", Translator.Get("profile\\shots"), m_PVP2V2Stats.Shot),
                () => string.Format("{0}: {1}", Translator.Get("profile\\hits"), m_PVP2V2Stats.Hit),
                () => string.Format("{0}: {1}", Translator.Get("profile\\items_used"), m_PVP2V2Stats.ItemsUsed),
                () => string.Format("{0}: {1}", Translator.Get("profile\\total_reward"), m_PVP2V2Stats.TotalReward),
                () => string.Format("{0}: {1}", Translator.Get("profile\\max_level"), m_PVP2V2Stats.MaxLevel),
                () => string.Format("{0}: {1}", Translator.Get("profile\\headshots"), m_PVP2V2Stats.HeadShot));

            // Captured once here and enumerated again by the lambdas below on each refresh.
            var levelInfos = states.Levels.Infos();

            CreateStatLabelGroup(PVEStatsParent,
                () =>
                {
                    int exp = states.Player.Funds[ArmoryPriceType.EXPERIENCE];
                    ushort level = StaticData.Instance.ExpTableData.GetLevel(exp);
                    int currentExp = StaticData.Instance.ExpTableData.GetExp(level);
                    int nextExp = StaticData.Instance.ExpTableData.GetExp(level+1);
                    // Progress is experience gained within the level over that level's span: exp
                    // 1500 with thresholds 1000 and 2000 shows "(500/1000)".
                    return string.Format("{0}: {1} ({2}/{3})", Translator.Get("menu\\level"), level, exp - currentExp, nextExp - currentExp);
                },
                () => string.Format("{0}: {1}", Translator.Get("profile\\kills"), levelInfos.Aggregate(0, (int counter, LevelStateInfo next) => counter + next.GlobalStats.EnemyKills)),
                () => string.Format("{0}: {1}/{2}", Translator.Get("profile\\mission"), levelInfos.Count(levelInfo => levelInfo.Completed), StaticData.Instance.LevelObjectData.GetAllLevelObjects().Length),
                () => string.Format("{0}: {1}", Translator.Get("profile\\headshots"), levelInfos.Aggregate(0, (int counter, LevelStateInfo next) => counter + next.GlobalStats.HeadShootKills)),
                () => string.Format("{0}: {1}", Translator.Get("profile\\items_used"), levelInfos.Aggregate(0,  (int counter, LevelStateInfo next) => counter + next.GlobalStats.ItemsUsed.Sum())),
                () => string.Format("{0}: {1}", Translator.Get("profile\\credits_gained"), levelInfos.Aggregate(0, (int counter, LevelStateInfo next) => counter + next.GlobalStats.CoinsRecived)));

            CloseButton.onClick.Add(new EventDelegate(() => MarkVisible(false)));
        
            UpdatePlayerName();

            var renamePanel = BaseGuiController.GetPanel<RenamePanel>();
            // Opens RenamePanel with the current nick as the default. The new nick is stored and
            // saved locally only after the server returns code 0; any other code is logged as an
            // Error value.
            RenameButton.onClick.Add(new EventDelegate(() => 
                renamePanel.Show("rename\\player", n =>
                {
                    MainController.Instance.Network.MasterServer.SendRequest(new NCChangeNick() { NewNick = n },
                        delegate(int returnCode, string debugMessage, object data)
                        {
                            // Only the low 16 bits of the return code are compared.
                            if ((short)returnCode == 0)
                            {
                                MainController.GameStates.Player.Nick = n;
                                MainController.GameStates.SaveStates();
                            }
                            else
                            {
                                Debug.LogError("NCChangeNick: " + debugMessage + ". Code: " + ((Error)(short)returnCode));
                            }
                        });
                }, MainController.GameStates.Player.Nick)));

            GameEvents.OnPlayerNameChanged.Subscribe(GameEventFlag.Global, info => PlayerNameLabel.text = MainController.GameStates.Player.Nick);

            // Refreshes the name label when the rename dialog hides, but only while this panel is
            // visible.
            renamePanel.PreHideEvent.Subscribe(GameEventFlag.Global, info =>
            {
                if (IsVisible)
                {
                    UpdatePlayerName();
                }
            });

            PreShowEvent.Subscribe(GameEventFlag.Global, info => 
            {
                UpdateLabel();

                NetworkClient network = MainController.Instance.Network;
                // Responses with opcode 113 reach PlayerStatsHandler, which passes them to
                // SetFromPacket.
                network.MasterServer.SendRequest(new NCRequestStats(), network.HandlePacketByResponse);
            });
        }
    
        private void UpdateLabel()
        {
            foreach (var item in m_StatsInfoDictionary)
            {
                item.Key.text = item.Value();
            }
        }

        /// <summary>
        /// Keeps the first entry with ModeId 1; if none is present, the previously held stats stay.
        /// </summary>
        public void SetFromPacket(NSSendStats data)
        {
            foreach (var item in data.Stats)
            {
                if (item.ModeId == 1) // PvP 2x2
                {
                    m_PVP2V2Stats = item;
                    break;
                }
            }

            UpdateLabel();
        }

        /// <summary>
        /// Adds the labels in argument order, then repositions the grid once after all are in
        /// place.
        /// </summary>
        private void CreateStatLabelGroup(GameObject parent, params Func<string>[] statFuncs)
        {
            foreach (var fun in statFuncs)
            {
                CreateStatLabel(parent, fun);
            }

            parent.GetComponent<UIGrid>().Reposition();
        }

        /// <summary>
        /// Each label is a child instantiated from the shared prefab, and its text function is
        /// registered for later refreshes.
        /// </summary>
        private void CreateStatLabel(GameObject parent, Func<string> getStat)
        {
            var label = NGUITools.AddChild<UILabel>(parent, GuiController.Instance.GuiPrefabHolder.ProfileStatLabel.gameObject);
            m_StatsInfoDictionary.Add(label, getStat);
        }

        private void UpdatePlayerName()
        {
            PlayerNameLabel.text = MainController.GameStates.Player.Nick;
        }
    }
}

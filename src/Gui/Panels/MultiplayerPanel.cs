/*
 * Drives the multiplayer lobby panel: Initialize builds the mode toggles, league stat widgets, PvP
 * item slots and ten table rows once, then subscribes to matchmaking, master server and panel
 * events. ChangeGroupActive switches between the Play group and the Pending group, and it is
 * driven by find-game state changes, by reconnects and by the panel being shown. SetFromPacket
 * stores the league data and the weekly-reward countdown start. Update reads that data every frame
 * to refresh the countdown, open the reward claim when it runs out and tick the search timer.
 * ShowLeagueReward sends the claim request, and OnWeeklyRewardResponse removes the reward prompt
 * once the claim succeeds.
 */
using System.Collections.Generic;
using ArrayExtension;
using Gui.Mono;
using NetClient.Core;
using NetClient.Packets.MasterServer;
using NetClient.Services;
using NetClient.SharedTypes;
using UnityEngine;
using Vexe.Runtime.Extensions;

namespace Gui.Panels
{
    public class MultiplayerPanel : BasePanel
    {
        /// <summary>
        /// Starts as an empty LeagueStat in Initialize and is replaced by each SetFromPacket; the
        /// stat widget lambdas read it when they refresh.
        /// </summary>
        public LeagueStat NetworkStat { get; private set; }

        /// <summary>
        /// Length in seconds of one search countdown cycle; the pending timer counts down from this
        /// value and wraps around.
        /// </summary>
        private const float PendingTime = 30f;

        public GameObject GameModeToggleParent;
        public UILabel LeagueNameLabel;
        public UISprite LeagueIconSprite;
        public UILabel RankLabel;
        public GameObject LeagueStatParent;
        public UIButton RatingsButton;
        public GameObject ItemParent;
        public UIScrollView TableScrollView;
        public GameObject TableItemParent;
        [System.NonSerialized]
        public List<PvpTableItem> PvpTable = new List<PvpTableItem>();
        public GameObject PlayGroup;
        public UIButton PlayButton;
        public UILabel OnBattleEnergyLabel;
        public GameObject PendingGroup;
        public UILabel ModeLabel;
        public UILabel TimerLabel;

        /// <summary>
        /// Unscaled time at which the current search began; the pending timer in Update measures
        /// from here.
        /// </summary>
        private float m_PendingStartTime;
        private bool m_EnableTimer;
        /// <summary>
        /// Id of the PostShowEvent subscription that shows the reward claim, where 0 means there is
        /// no subscription.
        /// </summary>
        private uint m_RewardSubscriptionId;
        private List<LeagueInfoStatWidget> m_LeagueInfoStatList = new List<LeagueInfoStatWidget>();

        /// <summary>
        /// Seconds left to the weekly reward as of _timeStartTicks, in the same units as Time.
        /// </summary>
        private float _ticksLeftToWeeklyReward;
        /// <summary>
        /// Uses unscaled time, so the countdowns keep running while Time.timeScale is changed or
        /// zero.
        /// </summary>
        private float Time
        {
            get { return UnityEngine.Time.unscaledTime; }
        }
        private float _timeStartTicks;
        /// <summary>
        /// Stays false until the first SetFromPacket, so Update cannot open the reward claim from
        /// the zeroed countdown.
        /// </summary>
        private bool _hasLeagueData;

        private LeagueInfoStatWidget _weeklyRewardStat;

        /// <summary>
        /// The three PvP items that get a slot widget, in display order.
        /// </summary>
        private ItemEnum[] m_PvPItemEnums = new ItemEnum[]
        {
            ItemEnum.PVP_AID_KIT,
            ItemEnum.PVP_GRENADE,
            ItemEnum.PVP_ROCKET_LAUNCHER
        };
        private List<Mono.ItemObject> _itemObjectList = new List<Mono.ItemObject>();

        public override void Initialize()
        {
            base.Initialize();
            // Adds the shared background panel as a sub-panel of this one.
            AddSubPanel(BaseGuiController.GetPanel<BackgroundPanel>());

            var leagueData = StaticData.Instance.LeaguesData;

            OnBattleEnergyLabel.text = StaticData.EnergyOnPvpBattle.ToString();

            NetworkStat = new LeagueStat();
            var groupId = 1;
            // Both toggles share group 1, so they act as one choice with "2v2" on at start. Their
            // change callbacks do nothing and their lock functions always return false.
            CreateGameModeToggle("2v2", null, BaseGuiController.DefaultModeToggleColor, groupId, true, value =>
            {
            }, () => false, null);
            CreateGameModeToggle("Domination", null, BaseGuiController.DefaultModeToggleColor, groupId, false, value =>
            {
            }, () => false, null);

            // Lays out the two toggles that were just added to the grid.
            GameModeToggleParent.GetComponent<BaseGrid>().Reposition();

            var parentWidget = LeagueStatParent.GetComponent<UIWidget>();
            // Anchors are updated before the children are created, so the child anchors set below
            // resolve against the parent's current bounds.
            parentWidget.UpdateAnchors();
            CreateLeagueStatWidget(
                Translator.Get("mp\\next_league"),
                () =>
                {
                    // Looks up the league from the rating value. The next league's name is shown,
                    // or "-" when there is no next league.
                    var currentLeague = leagueData.GetLeagueByRank(NetworkStat.Rating);
                    var nextLeague = leagueData.GetNextLeague(currentLeague);
                    return nextLeague != null ? nextLeague.LeagueName : "-";
                });
            CreateLeagueStatWidget(
                Translator.Get("mp\\next_rank"),
                () =>
                {
                    var currentLeague = leagueData.GetLeagueByRank(NetworkStat.Rating);
                    var nextLeague = leagueData.GetNextLeague(currentLeague);
                    // Shows the minimum rating of the next league, which is the score the player
                    // must reach to be promoted.
                    return nextLeague != null ? nextLeague.RatingMin.ToString() : "-";
                });
            _weeklyRewardStat = CreateLeagueStatWidget(
                Translator.Get("mp\\weekly_reward"),
                () =>
                {
                    // Remaining = stored seconds minus the time passed since the packet. For
                    // example, 3600 left with 600 s passed sends 3000 to ParseTime.
                    return BaseGuiController.ParseTime(Mathf.RoundToInt(_ticksLeftToWeeklyReward - (Time - _timeStartTicks)));
                });
            // Moves the countdown's value label down by its own height plus 5. This is done before
            // the grid reposition below.
            _weeklyRewardStat.StatValueLabel.cachedTransform.localPosition -= new Vector3(0, _weeklyRewardStat.StatValueLabel.height + 5);
            LeagueStatParent.GetComponent<UIGrid>().Reposition();
            m_LeagueInfoStatList.Foreach(stat =>
            {
                var widget = stat.GetComponent<UIWidget>();
                // Anchors each stat widget's left and right edges to the parent's left (0) and
                // right (1) edges, so the rows stretch to the parent's width.
                widget.leftAnchor.Set(parentWidget.cachedTransform, 0, 0);
                widget.rightAnchor.Set(parentWidget.cachedTransform, 1, 0);
            });

            var itemParentWidget = ItemParent.GetComponent<UIWidget>();
            itemParentWidget.UpdateAnchors();
            // Creates one ItemObject for each PvP item from its armory slot. The objects are kept
            // in _itemObjectList so that PreShow can refresh them.
            m_PvPItemEnums.ForEach(pvpItemEnum =>
            {
                var slotItem = Armory.Instance.GetItemSlot(pvpItemEnum);
                CreateItemWidget(slotItem, itemParentWidget);
            });
            ItemParent.GetComponent<UIGrid>().Reposition();

            parentWidget = TableItemParent.GetComponent<UIWidget>();
            parentWidget.UpdateAnchors();
            // Pre-creates a fixed pool of ten table rows. Filling them with data is left to
            // whoever uses PvpTable.
            for (int i = 0; i < 10; ++i)
            {
                CreateTableItem(i);
            }

            PlayButton.onClick.Add(new EventDelegate(() =>
            {
                // Starts matchmaking only when the player's PvP energy covers the battle cost;
                // otherwise the click does nothing. No energy is taken here.
                if (MainController.GameStates.Player.Funds[ArmoryPriceType.ENERGY_PVP] >= StaticData.EnergyOnPvpBattle)
                {
                    GuiController.Instance.MultiplayerStartAction.Invoke();
                }
            }));

            RatingsButton.onClick.Add(new EventDelegate(() =>
            {
                var leaguePrizesPanel = BaseGuiController.GetPanel<LeaguePrizesPanel>();
                leaguePrizesPanel.ToggleVisible(false);
            }));

            MainController.Instance.Network.MasterServer.FindGameService.OnStateChanged += status =>
            {
                switch (status)
                {
                    case FindGameService.StateType.None:
                        {
                            // No active search, so the Play group is shown again.
                            ChangeGroupActive(true);
                            break;
                        }
                    case FindGameService.StateType.Pending:
                        {
                            ChangeGroupActive(false);
                            break;
                        }
                    case FindGameService.StateType.Found:
                        {
                            // Energy is spent only once a match is found, not when Play is
                            // pressed. The search timer stops and the back button handler on
                            // TopPanel is cleared.
                            GameEvents.SpendEnergy(new ShopSlotPricePair { Price = StaticData.EnergyOnPvpBattle, PriceType = ArmoryPriceType.ENERGY_PVP });
                            m_EnableTimer = false;
                            TimerLabel.text = Translator.Get("mp\\connecting");
                            var top = BaseGuiController.GetPanel<TopPanel>();
                            top.PreBackButtonAction = null;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            };

            MainController.Instance.Network.MasterServer.OnStateChanged += state =>
            {
                // A master server reconnect resets the panel to the Play group.
                if (state == NetworkMasterListener.StateType.Connected)
                {
                    ChangeGroupActive(true);
                }
            };

            var pvpLoadingScreenPanel = BaseGuiController.GetPanel<PvPLoadingScreenPanel>();
            pvpLoadingScreenPanel.PostShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                // Once the PvP loading screen has been shown, the lobby returns to the Play group
                // for the next time it opens.
                ChangeGroupActive(true);
            });

            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                var topPanel = BaseGuiController.GetPanel<TopPanel>();
                // Each time the panel opens it registers itself on the TopPanel stack and hides
                // the league prizes panel. It then shows the group that matches _isPending, so a
                // search still running keeps the Pending view.
                topPanel.AddPanelToStack(this);

                var leaguePrizesPanel = BaseGuiController.GetPanel<LeaguePrizesPanel>();
                leaguePrizesPanel.MarkVisible(false, false);
                ChangeGroupActive(!_isPending);
            });

            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                // Refreshes the PvP item slots so that counts changed elsewhere show up when the
                // panel opens.
                _itemObjectList.ForEach(itemObject => itemObject.UpdateInfo());
            });

            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                // Refreshes every stat widget, the weekly countdown included, when the panel
                // opens.
                m_LeagueInfoStatList.ForEach(infoStat => infoStat.UpdateInfo());
            });
        }

        private void Update()
        {
            // The countdown widget is refreshed every frame, so it ticks live.
            if (_weeklyRewardStat != null)
                _weeklyRewardStat.UpdateInfo();
            
            // When the countdown passes zero it restarts a 604800 s (7-day) cycle, carrying the
            // overshoot; e.g. diff -2 gives 604798. Before any packet it does not fire.
            var diff = _ticksLeftToWeeklyReward - (Time - _timeStartTicks);
            if (_hasLeagueData && diff <= 0)
            {
                // Starts the next cycle at 604800 plus the overshoot and re-bases the start time,
                // so the next weekly reward comes 7 days after the one due now.
                _ticksLeftToWeeklyReward = 604800f + diff;
                _timeStartTicks = Time;
                ShowLeagueReward();
            }

            if(m_EnableTimer)
            {
                // The elapsed time wraps every PendingTime. For example, 35 s after the start, 35
                // % 30 = 5, so the label shows 25.
                var time = Time - m_PendingStartTime;
                time %= PendingTime;

                TimerLabel.text = Mathf.RoundToInt(PendingTime - time).ToString();
            }
        }

        public void SetFromPacket(NSLeagues data)
        {
            // Re-bases the countdown to now, since the packet gives the time left as of its
            // arrival.
            _timeStartTicks = Time;
            _ticksLeftToWeeklyReward = data.TicksLeftToWeeklyReward;
            _hasLeagueData = true;
            NetworkStat = data.League;
            RankLabel.text = NetworkStat.Rating.ToString();
            var league = StaticData.Instance.LeaguesData.GetLeagueByRank(NetworkStat.Rating);
            // A rating with no matching league leaves the name empty and shows the first league's
            // icon at 30% alpha as a placeholder.
            if (league != null)
            {
                LeagueNameLabel.text = league.LeagueName;
                LeagueIconSprite.spriteName = league.LeagueSpriteName;
                LeagueIconSprite.color = Color.white;
            }
            else
            {
                LeagueNameLabel.text = string.Empty;
                LeagueIconSprite.spriteName = StaticData.Instance.LeaguesData.GetLeagues()[0].LeagueSpriteName;
                LeagueIconSprite.color = new Color(1, 1, 1, 0.3f);
            }

            if (data.League.CanClaim)
            {
                // Subscribes once to the event that shows the claim each time the panel opens; a
                // second CanClaim packet does not add a second subscription.
                if (m_RewardSubscriptionId == 0)
                {
                    m_RewardSubscriptionId = PostShowEvent.Subscribe(GameEventFlag.Global, info => { ShowLeagueReward(); });
                }
            }
            else
            {
                // Without a claimable reward, any pending claim prompt is removed and the id is
                // reset to 0.
                if (m_RewardSubscriptionId > 0)
                {
                    PostShowEvent.Unsubscribe(m_RewardSubscriptionId);
                    m_RewardSubscriptionId = 0;
                }
            }
        }

        /// <summary>
        /// Spawns a ModeToggle prefab under GameModeToggleParent and passes all the arguments
        /// through in its init params.
        /// </summary>
        private void CreateGameModeToggle(string buttontextKey, string iconSpriteName, Color mainColor, int toggleGroup, bool isStartActive, System.Action<bool> toggleChangeAction, System.Func<bool> getLockFunc, System.Func<string> getLockMesFunc = null)
        {
            ModeToggle gameModeToggle = NGUITools.AddChild<ModeToggle>(GameModeToggleParent, GuiController.Instance.GuiPrefabHolder.ModeToggle.gameObject);
            gameModeToggle.Initialize(new ModeToggle.ModeToggleInitializeParams(buttontextKey, iconSpriteName, mainColor, toggleGroup, isStartActive, toggleChangeAction, getLockFunc, getLockMesFunc));
        }

        /// <summary>
        /// Spawns a stat row that shows a translated name and the value from getValueFunc. The row
        /// is kept in m_LeagueInfoStatList so the PreShow handler can refresh it.
        /// </summary>
        private LeagueInfoStatWidget CreateLeagueStatWidget(string nameTextKey, System.Func<string> getValueFunc)
        {
            var leagueStatWidget = NGUITools.AddChild<LeagueInfoStatWidget>(LeagueStatParent, GuiController.Instance.GuiPrefabHolder.LeagueInfoStatWidget.gameObject);
            leagueStatWidget.Initialize(new LeagueInfoStatWidget.LeagueInfoStatWidgetInitializeParams(nameTextKey, getValueFunc));
            m_LeagueInfoStatList.Add(leagueStatWidget);
            return leagueStatWidget;
        }

        private void CreateItemWidget(ArmorySlotItem slotItem, UIWidget parentWidget)
        {
            var item = NGUITools.AddChild<Mono.ItemObject>(ItemParent, GuiController.Instance.GuiPrefabHolder.ItemObject.gameObject);
            item.Initialize(new Mono.ItemObject.ItemObjectInitializeParams(slotItem));
            _itemObjectList.Add(item);

            var widget = item.GetComponent<UIWidget>();
            // Stretches the item between the parent's left and right edges. The item and each
            // widget under it then update their anchors, so the layout is correct before the grid
            // reposition.
            widget.leftAnchor.target = parentWidget.cachedTransform;
            widget.leftAnchor.relative = 0;
            widget.rightAnchor.target = parentWidget.cachedTransform;
            widget.rightAnchor.relative = 1;
            widget.UpdateAnchors();

            var items = widget.GetComponentsInChildren<UIWidget>();
            items.ForEach(w =>
            {
                w.UpdateAnchors();
            });
        }

        private void CreateTableItem(int index)
        {
            var item = NGUITools.AddChild<PvpTableItem>(TableItemParent, GuiController.Instance.GuiPrefabHolder.TableItemObject.gameObject);
            // Odd indices get true and even ones false, so the flag alternates row by row; for
            // example, index 3 gives true.
            item.Initialize(new PvpTableItem.PvpTableItemInitializeParams(index % 2 > 0));
            PvpTable.Add(item);
        }

        private bool _isPending;

        private void ChangeGroupActive(bool play)
        {
            // Every call sets _isPending to the opposite of play. The search timer and back button
            // handling are set up only for the pending case (play false).
            _isPending = !play;
            PlayGroup.SetActive(play);
            PendingGroup.SetActive(!play);
            if (_isPending)
            {
                ModeLabel.text = Translator.Get("mp\\searching");
                TimerLabel.text = PendingTime.ToString();
                m_EnableTimer = true;
                m_PendingStartTime = Time;
                var topPanel = BaseGuiController.GetPanel<TopPanel>();
                // While a search runs and the panel is visible, TopPanel's normal back is blocked.
                // The back button then opens PendingCancelPanel to confirm cancelling the search.
                topPanel.PreCanBackFunc = () => !IsVisible || (IsVisible && !_isPending);
                topPanel.PreBackButtonAction = () =>
                {
                    var panel = BaseGuiController.GetPanel<PendingCancelPanel>();
                    panel.MarkVisible(true, true);
                };
            }
        }

        private void OnWeeklyRewardResponse(int returnCode, string debugMessage, object responseData)
        {
            // A return code of 0 means the claim succeeded, so the reward prompt set up in
            // SetFromPacket is removed.
            if (returnCode == 0)
            {
                PostShowEvent.Unsubscribe(m_RewardSubscriptionId);
                m_RewardSubscriptionId = 0;
            }
        }

        private void ShowLeagueReward()
        {
            MultiplayerPanel multiplayerPanel = BaseGuiController.GetPanel<MultiplayerPanel>();
            // Finds the league from PreRating, read from the panel registered as MultiplayerPanel.
            // The claim panel therefore shows the league held before the last rating change.
            Leagues.League prevLeague = StaticData.Instance.LeaguesData.GetLeagueByRank(multiplayerPanel.NetworkStat.PreRating);
            LeagueRewardClaimPanel leagueRewardClaimPanel = BaseGuiController.GetPanel<LeagueRewardClaimPanel>();
            leagueRewardClaimPanel.Show(prevLeague, () =>
            {
                // Sends the weekly reward claim for the current mode id, cast to sbyte, only when
                // the player confirms in the claim panel.
                MainController.Instance.Network.MasterServer.SendRequest(
                        new NCRequestClaimWeeklyReward()
                        {
                            ModeId = (sbyte)StaticData.Instance.LeaguesData.GetModeId()
                        },
                    OnWeeklyRewardResponse, true, true);
            });
        }
    }
}

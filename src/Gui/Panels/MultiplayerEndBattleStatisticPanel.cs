/*
 * Builds the end-of-battle statistics screen for the local player and fills it each time the panel
 * is about to show. Initialize creates five statistic widgets. Each widget holds a closure that
 * finds the player's entry in the battle result kept by MultiplayerRewardPanel, and the pre-show
 * handler asks every widget to refresh through those closures. Rank, rating change and league come
 * from the reward data on that same panel, so both server packets must be stored there before this
 * panel opens. In the shown flow it is reached from MultiplayerEndBattleTablePanel's button.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Gui.Mono;
using NetClient.Packets.GameServer;
using NetClient.SharedTypes;

namespace Gui.Panels
{
    public class MultiplayerEndBattleStatisticPanel : BasePanel
    {
        public UILabel PlayerNameLabel;
        public UILabel RankLabel;
        public UILabel SeasonLabel;
        public UILabel LeagueLabel;
        public GameObject StatisticsParent;
        public Color AdditionalRankColor;
        public UIButton Button;

        private List<MultiplayerBattleStatisticWidget> _statisticWidgetList = new List<MultiplayerBattleStatisticWidget>(); 

        public override void Initialize()
        {
            base.Initialize();

            // Captured once here, but the pre-show closure below reads its reward data at show
            // time, so each show sees the latest stored packet.
            var rewardPanel = BaseGuiController.GetPanel<MultiplayerRewardPanel>();

            // Each closure returns an empty string when the local player has no stats entry, so
            // the widget shows a blank value.
            CreateStatisticWidget(Translator.Get("profile\\kd_ratio"), () => 
            {
                var myStats = GetMyPlayerStats();
                if (myStats == null)
                    return string.Empty;

                // Deaths are clamped to at least 1 so there is no division by zero: 7 kills and 0
                // deaths gives 7.00, and 9 kills and 4 deaths gives 2.25.
                return (myStats.Frags/(float) Mathf.Max(myStats.Deaths, 1)).ToString("F2");
            });

            CreateStatisticWidget(Translator.Get("profile\\headshots"), () =>
            {
                var myStats = GetMyPlayerStats();
                if (myStats == null)
                    return string.Empty;

                return myStats.Headshots.ToString();
            });

            CreateStatisticWidget(Translator.Get("profile\\kills"), () =>
            {
                var myStats = GetMyPlayerStats();
                if (myStats == null)
                    return string.Empty;

                return myStats.Frags.ToString();
            });

            CreateStatisticWidget(Translator.Get("profile\\deaths"), () =>
            {
                var myStats = GetMyPlayerStats();
                if (myStats == null)
                    return string.Empty;

                return myStats.Deaths.ToString();
            });

            CreateStatisticWidget(Translator.Get("profile\\items_used"), () =>
            {
                var myStats = GetMyPlayerStats();
                if (myStats == null)
                    return string.Empty;

                // Sums the Count of every item-use record, so 3 uses of one item and 2 of another
                // show as 5; an empty list gives 0.
                return myStats.ItemsUsed.Select(itemUsed => itemUsed.Count).Sum().ToString();
            });

            StatisticsParent.GetComponent<UIGrid>().Reposition();

            Button.onClick.Add(new EventDelegate( () =>
            {
                MarkVisible(false, false);
            }));

            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                // A zero or positive change gets a plus sign, so 0 shows as +0 and 15 as +15,
                // while -12 keeps its own minus sign.
                var ratingDiffString = string.Format("{0}{1}", rewardPanel.BattleRewardInfo.RatingDiff >= 0 ? "+" : string.Empty, rewardPanel.BattleRewardInfo.RatingDiff); 
                // Zero stays white, a gain uses the inspector-set AdditionalRankColor and a loss
                // uses red.
                var ratingColor = Color.white;
                if (rewardPanel.BattleRewardInfo.RatingDiff > 0)
                    ratingColor = AdditionalRankColor;
                if (rewardPanel.BattleRewardInfo.RatingDiff < 0)
                    ratingColor = Color.red;

                PlayerNameLabel.text = MainController.GameStates.Player.Nick;
                RankLabel.text = string.Format("{0}: {1} ([{2}]{3}[-])", Translator.Get("profile\\rank"), rewardPanel.BattleRewardInfo.Rating, NGUIText.EncodeColor(ratingColor), ratingDiffString);
             
                _statisticWidgetList.ForEach(statisticWidget => statisticWidget.UpdateInfo());

                // Rating minus the change is the rating before this battle, so 1050 after a +30
                // change looks up the league for 1020; no league shows a dash.
                var league = StaticData.Instance.LeaguesData.GetLeagueByRank(rewardPanel.BattleRewardInfo.Rating - rewardPanel.BattleRewardInfo.RatingDiff);
                LeagueLabel.text = string.Format("{0}: {1}", Translator.Get("menu\\league"), league == null ? "-" : league.LeagueName);

                SeasonLabel.text = string.Empty;
            });
        }

        private void CreateStatisticWidget(string nameKey, System.Func<string> getValueFunc)
        {
            var widget = NGUITools.AddChild<MultiplayerBattleStatisticWidget>(StatisticsParent, GuiController.Instance.GuiPrefabHolder.MultiplayerBattleStatisticWidget.gameObject);
            widget.Initialize(
                new MultiplayerBattleStatisticWidget.MultiplayerBattleStatisticWidgetInitializeParams(nameKey, getValueFunc)
            );
            _statisticWidgetList.Add(widget);
        }

        private BattlePlayerStats GetMyPlayerStats()
        {
            var rewardPanel = BaseGuiController.GetPanel<MultiplayerRewardPanel>();
            // SingleOrDefault yields null when no entry has the local client id and throws if more
            // than one does.
            return rewardPanel.BattleFinishedInfo.Result.Stats.PlayerStats.SingleOrDefault(player => player.ClientId == MainController.Instance.Network.Game.MyPlayer.ClientId);
        }
    }
}

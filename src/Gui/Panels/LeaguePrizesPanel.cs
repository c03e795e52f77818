/*
 * Shows every league as an info widget, highest LeagueId first, and on each show highlights the
 * league that matches the player's multiplayer rating. The close button hides the panel instantly.
 */
using System.Collections.Generic;
using System.Linq;
using Leagues;
using Gui.Mono;
using UnityEngine;
using Vexe.Runtime.Extensions;

namespace Gui.Panels
{
    public class LeaguePrizesPanel : BasePanel
    {
        public UIButton CloseButton;
        public GameObject LeagueInfoParent;

        /// <summary>
        /// Keyed by league so the show handler can tell each widget whether it is the current
        /// league; Add throws if two leagues are equal.
        /// </summary>
        private Dictionary<League, LeagueInfoWidget> _leaguesInfoDictionary = new Dictionary<League, LeagueInfoWidget>();

        public override void Initialize()
        {
            base.Initialize();

            CloseButton.onClick.Add(new EventDelegate(() => MarkVisible(false, animationType: UIPanelAnimationType.INSTANT)));

            var leagues = StaticData.Instance.LeaguesData.GetLeagues().OrderByDescending(l => l.LeagueId).ToList();
            leagues.ForEach(CreateLeagueInfo);
            LeagueInfoParent.GetComponent<UIGrid>().Reposition();

            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                var multiplayerPanel = BaseGuiController.GetPanel<MultiplayerPanel>();
                var league = StaticData.Instance.LeaguesData.GetLeagueByRank(multiplayerPanel.NetworkStat.Rating);

                // Select gets true for the widget whose league equals the rating's league and
                // false for every other one, which clears any earlier highlight.
                _leaguesInfoDictionary.Foreach(pair => pair.Value.Select(pair.Key.Equals(league)));
            });
        }

        private void CreateLeagueInfo(League league)
        {
            var infoWidget = NGUITools.AddChild<LeagueInfoWidget>(LeagueInfoParent, GuiController.Instance.GuiPrefabHolder.LeagueInfoWidget.gameObject);
            infoWidget.Initialize(new LeagueInfoWidget.LeagueInfoWidgetInitializeParams(league));
            _leaguesInfoDictionary.Add(league, infoWidget);
        }
    }
}

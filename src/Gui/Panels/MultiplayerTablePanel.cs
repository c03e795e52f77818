/*
 * Keeps the latest battle statistics for the in-battle team table and derives team scores from
 * them. UpdateInfo stores the stats, refreshes both team containers and pushes the local and enemy
 * team scores to TimerPanel. A team's score comes from matching the network game's players on that
 * team id to their stats entries by client id, then summing frags. The lookup methods read
 * BattleStats, so UpdateInfo must run before they are called.
 */
using System.Collections.Generic;
using Gui.Mono;
using NetClient.Core;
using NetClient.SharedTypes;
using UnityEngine;
using Vexe.Runtime.Extensions;

namespace Gui.Panels
{
    public class MultiplayerTablePanel : BasePanel
    {
        public GameObject TeamResultParent;
        public UIButton Button;

        /// <summary>
        /// Null until the first UpdateInfo call; each later call replaces it.
        /// </summary>
        public BattleStats BattleStats { get; private set; }

        private List<TeamResultContainer> _teamResultContainerList = new List<TeamResultContainer>();

        public override void Initialize()
        {
            base.Initialize();

            for (var i = 0; i < 2; i++)
                CreateTeamResultContainer(i);

            TeamResultParent.GetComponent<UIGrid>().Reposition();

            Button.onClick.Add(new EventDelegate(() =>
            {
                MarkVisible(false, false);
            }));
        }

        public void UpdateInfo(BattleStats battleStats)
        {
            BattleStats = battleStats;
            _teamResultContainerList.ForEach(teamResult => teamResult.UpdateInfo());

            var timerPanel = BaseGuiController.GetPanel<TimerPanel>();
            var game = MainController.Instance.Network.Game;
            var myScore = GetTeamScoreByTeamId(game.MyPlayer.TeamID);
            // Ends as the team of the last player seen outside the local team. With the local team
            // 1 and players on teams 1, 2 and 2, it is 2; if every player shares the local team,
            // it stays 0.
            var enemyTeamId = 0;
            game.BattlePlayers.Foreach(player =>
                                       {
                                           if (player.Value.TeamID != game.MyPlayer.TeamID)
                                               enemyTeamId = player.Value.TeamID;
                                       });
            var enemyScore = GetTeamScoreByTeamId(enemyTeamId);
            timerPanel.MultiplayerChangeScore(myScore, enemyScore);
        }

        private void CreateTeamResultContainer(int index)
        {
            var teamResult = NGUITools.AddChild<TeamResultContainer>(TeamResultParent, GuiController.Instance.GuiPrefabHolder.TeamResultContainer.gameObject);
            teamResult.Initialize(
                new TeamResultContainer.TeamResultContainerInitializeParams(index)
            );
            // Created with false, unlike the end-of-battle table, which passes true.
            teamResult.ChangeState(false);
            _teamResultContainerList.Add(teamResult);
        }

        public BattlePlayerStats GetBattlePlayerStatsById(ulong clientId)
        {
            BattlePlayerStats retVal = null;

            // A linear scan that returns the first entry with the given client id, or null when
            // none matches.
            for (int i = 0, cnt = BattleStats.PlayerStats.Count; i < cnt; i++)
            {
                var player = BattleStats.PlayerStats[i];
                if (player.ClientId != clientId)
                    continue;
                retVal = player;
                break;
            }
            return retVal;
        }

        public List<NetPlayer> GetNetPlayersByTeamId(int teamId)
        {
            var game = MainController.Instance.Network.Game;
            var retVal = new List<NetPlayer>();
            game.BattlePlayers.Foreach(player =>
                                       {
                                           if (player.Value.TeamID == teamId)
                                               retVal.Add(player.Value);
                                       });

            return retVal;
        }

        public List<BattlePlayerStats> GetBattlePlayerStatsByTeamId(int teamId)
        {
            var retVal = new List<BattlePlayerStats>();
            var players = GetNetPlayersByTeamId(teamId);
            // A player with no stats entry is left out of the list.
            players.ForEach(netPlayer =>
                            {
                                var stats = GetBattlePlayerStatsById(netPlayer.ClientId);
                                if (stats != null)
                                    retVal.Add(stats);
                            });
            return retVal;
        }

        public int GetTeamScoreByTeamId(int teamId)
        {
            int teamScore = 0;
            var players = GetBattlePlayerStatsByTeamId(teamId);
            // A team's score is the sum of its members' frags, so 4, 7 and 0 give 11; a team with
            // no stats entries scores 0.
            players.ForEach(player => teamScore += player.Frags);
            return teamScore;
        }

        public void NewRound()
        {
            _teamResultContainerList.ForEach(team => team.NewRound());
        }

    }
}

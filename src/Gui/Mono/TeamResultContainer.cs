/*
 * Shows one team's block in the multiplayer table. Initialize labels it with a 1-based team
 * number, builds four player rows tagged with this team's index and caches the table panel.
 * UpdateInfo colours the block by race, writes the team score from that panel, refreshes every
 * player row and, once the reward panel holds battle-finished data, sets victory or defeat.
 * ChangeState flips between the team header and the result view, and NewRound forwards to the
 * player rows. UpdateInfo needs Initialize first, since it uses the cached panel.
 */
using ArrayExtension;
using System.Collections.Generic;
using Gui.Panels;
using UnityEngine;

namespace Gui.Mono
{
    public class TeamResultContainer : BasePanelObject<TeamResultContainer.TeamResultContainerInitializeParams>
    {

        public class TeamResultContainerInitializeParams : BasePanelObjectInitializeParams
        {
            public int Index;

            public TeamResultContainerInitializeParams(int index)
            {
                Index = index;
            }
        }
        
        public GameObject TeamGroup;
        public UILabel TeamLabel;
        
        public GameObject ResultGroup;
        public UILabel ResultLabel;
        public UILabel ScoreLabel;
        public UIWidget[] ResultColorizedWidgets;

        public GameObject PlayerResultParent;

        public UIWidget[] ColorizedWidgets;

        private MultiplayerTablePanel _tablePanel;
        
        private readonly List<PlayerResultInfo> _playerResultInfoList = new List<PlayerResultInfo>();

        public override void Initialize(TeamResultContainerInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            TeamLabel.text = string.Format("{0} {1}", Translator.Get("battle\\table\\team"), (initializeParams.Index + 1));

            // There are always four rows; each gets its slot index, 0 to 3, along with this team's
            // index.
            for (int i = 0; i < 4; i++)
            {
                CreatePlayerResultInfo(i);
            }

            PlayerResultParent.GetComponent<UIGrid>().Reposition();

            _tablePanel = GuiController.Instance.GetPanel<MultiplayerTablePanel>();
        }

        public void UpdateInfo()
        {
            NetClient.Core.NetPlayerRace race = NetClient.Core.NetPlayerRace.Unknown;
            var player = MainController.Instance.Network.Game.MyPlayer;

            // The local player's team uses the player's own race, and the other team gets the
            // opposite one. Only Alien maps to Human; every other race, Unknown included, maps to
            // Alien.
            if (player.TeamID == InitParams.Index)
            {
                race = player.Race;
            }
            else
            {
                race = (player.Race == NetClient.Core.NetPlayerRace.Alien)
                    ? NetClient.Core.NetPlayerRace.Human
                    : NetClient.Core.NetPlayerRace.Alien;
            }

            var color = BaseGuiController.GetMultiplayerRaceColor(race);

            // Every widget in ColorizedWidgets gets the full race colour, alpha included.
            ColorizedWidgets.ForEach(widget => widget.color = color);
            
            int score = _tablePanel.GetTeamScoreByTeamId(InitParams.Index);

            ScoreLabel.text = score.ToString();

            _playerResultInfoList.ForEach(playerInfo => playerInfo.UpdateInfo());

            var battleRewardPanel = GuiController.Instance.GetPanel<MultiplayerRewardPanel>();

            // Without battle-finished data the result label and its colours are left as they were.
            if (battleRewardPanel.BattleFinishedInfo != null)
            {
                var winnerTeam = battleRewardPanel.BattleFinishedInfo.Result.WinnerTeam;
                // A null WinnerTeam counts as defeat for every team.
                SetBattleResult(winnerTeam != null && winnerTeam.Value == InitParams.Index);
            }
        }

        private void CreatePlayerResultInfo(int index)
        {
            var playerResultInfo =
                        NGUITools.AddChild<PlayerResultInfo>(PlayerResultParent,
                            GuiController.Instance.GuiPrefabHolder.PlayerResultInfo.gameObject);
            playerResultInfo.Initialize(new PlayerResultInfo.PlayerResultInfoInitializeParams(index, InitParams.Index));
            _playerResultInfoList.Add(playerResultInfo);
        }

        public void NewRound()
        {
            _playerResultInfoList.ForEach(playerInfo => playerInfo.NewRound());
        }

        public void ChangeState(bool showResult)
        {
            TeamGroup.SetActive(!showResult);
            ResultGroup.SetActive(showResult);
        }

        private void SetBattleResult(bool isVictory)
        {
            string str = isVictory ? "battle\\victory" : "battle\\defeat";

            ResultLabel.text = Translator.Get(str);

            Color color = BaseGuiController.GetMultiplayerBattleResultColor(isVictory);

            // Result widgets are recoloured through ChangeColorWithoutAlpha rather than assigned
            // directly, as the team widgets are in UpdateInfo.
            ResultColorizedWidgets.ForEach(w => BaseGuiController.ChangeColorWithoutAlpha(w, color));
        }
    }
}

/*
 * Shows the end-of-battle team table as the middle step of the results sequence: its button hides
 * it and opens the statistics panel. Initialize builds two team result containers with indices 0
 * and 1. Every show and every NewRound call is forwarded to each of them.
 */
using System.Collections.Generic;
using Gui.Mono;
using NetClient.Packets.GameServer;
using NetClient.SharedTypes;
using UnityEngine;

namespace Gui.Panels
{
    public class MultiplayerEndBattleTablePanel : BasePanel
    {
        public GameObject TeamResultParent;
        public UIButton Button;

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
                BaseGuiController.OpenPanel<MultiplayerEndBattleStatisticPanel>(false, false);
            }));

            // Refreshes both containers before every show, so the table reflects the data present
            // when it opens.
            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
                                                         {
                                                                UpdateInfo();
                                                         });
        }

        private void CreateTeamResultContainer(int index)
        {
            var teamResult = NGUITools.AddChild<TeamResultContainer>(TeamResultParent, GuiController.Instance.GuiPrefabHolder.TeamResultContainer.gameObject);
            teamResult.Initialize(
                new TeamResultContainer.TeamResultContainerInitializeParams(index)
            );
            // Passes true here, where MultiplayerTablePanel passes false for containers built the
            // same way.
            teamResult.ChangeState(true);
            _teamResultContainerList.Add(teamResult);
        }

        public void UpdateInfo()
        {
            _teamResultContainerList.ForEach(teamResult => teamResult.UpdateInfo());
        }

        public void NewRound()
        {
            _teamResultContainerList.ForEach(team => team.NewRound());
        }
    }
}

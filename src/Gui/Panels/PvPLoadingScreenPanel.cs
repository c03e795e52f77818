/*
 * A loading screen for a PvP match that lists both teams. Initialize creates four player slots per
 * side and lays them out. Show fills the friend slots with players sharing the local player's team
 * id and the enemy slots with the rest, in the order the player collection enumerates. It then
 * deactivates unused slots, lays out both grids again and shows the panel.
 */
using System.Collections.Generic;
using Gui.Mono;
using NetClient.Core;
using UnityEngine;
using Common.CustomExtensions.Unity;

namespace Gui.Panels
{
    public class PvPLoadingScreenPanel : BasePanel
    {
        public UILabel ModeLabel;
        public UILabel DescriptionLabel;

        public GameObject FriendTeamPlayerInfoParent;
        public GameObject EnemyTeamPlayerInfoParent;

        private List<PvpLoadPlayerInfo> _friendPlayerInfoList = new List<PvpLoadPlayerInfo>();
        private List<PvpLoadPlayerInfo> _enemyPlayerInfoList = new List<PvpLoadPlayerInfo>();

        public override void Initialize()
        {
            base.Initialize();

            CreatePlayerInfoTeam(FriendTeamPlayerInfoParent, false);
            CreatePlayerInfoTeam(EnemyTeamPlayerInfoParent, true);
        }

        private void CreatePlayerInfo(GameObject parent, bool isEnemy)
        {
            PvpLoadPlayerInfo info = parent.AddChild<PvpLoadPlayerInfo>(GuiController.Instance.GuiPrefabHolder.PvpLoadPlayerInfo.gameObject);
            info.Initialize(new PvpLoadPlayerInfo.PvpLoadPlayerInfoInitializeParams(isEnemy));
            // The isEnemy flag chooses both the slot's setup and the list it joins.
            List<PvpLoadPlayerInfo> list = isEnemy ? _enemyPlayerInfoList : _friendPlayerInfoList;
            list.Add(info);
        }

        private void CreatePlayerInfoTeam(GameObject parent, bool isEnemy)
        {
            // Show fills these slots by index, so each team can have at most four entries in the
            // game's player list.
            for (int i = 0; i < 4; i++)
            {
                CreatePlayerInfo(parent, isEnemy);
            }
            parent.GetComponent<StairsGrid>().Reposition();
        }

        public void Show()
        {
            int fCount = 0;
            int eCount = 0;

            NetClient.Core.NetPlayer myId = MainController.Instance.Network.Game.MyPlayer;

            foreach (NetClient.Core.NetPlayer player in MainController.Instance.Network.Game.Players.Values)
            {
                PvpLoadPlayerInfo info;
                // The local player matches its own team id, so it takes a friend slot.
                if (myId.TeamID == player.TeamID)
                {
                    info = _friendPlayerInfoList[fCount];
                    fCount++;
                } else {
                    info = _enemyPlayerInfoList[eCount];
                    eCount++;
                }

                info.SetPlayer(player);
            }

            // Slots left over after filling are deactivated. Example: three friends fill indices 0
            // to 2, and index 3 is hidden.
            for (; fCount < _friendPlayerInfoList.Count; fCount++)
            {
                _friendPlayerInfoList[fCount].SetActive(false);
            }
            for (; eCount < _enemyPlayerInfoList.Count; eCount++)
            {
                _enemyPlayerInfoList[eCount].SetActive(false);
            }

            // The grids are laid out again after deactivation, so hidden slots leave no gaps.
            FriendTeamPlayerInfoParent.GetComponent<StairsGrid>().Reposition();
            EnemyTeamPlayerInfoParent.GetComponent<StairsGrid>().Reposition();

            MarkVisible(true, true);
        }
    }
}

/*
 * Card for one league showing its icon, name and minimum rating, plus one reward icon for each
 * currency with a positive fixed amount. The rewards are built once in Initialize under
 * RewardParent, and the grid is then laid out. Select toggles the highlight, which starts off.
 */
using System.Collections.Generic;

namespace Gui.Mono
{
    public class LeagueInfoWidget : BasePanelObject<LeagueInfoWidget.LeagueInfoWidgetInitializeParams>
    {
        public UISprite IconSprite;
        public UILabel LeagueNameLabel;
        public UILabel MinRankLabel;
        public UnityEngine.GameObject RewardParent;
        public UnityEngine.GameObject SelectionGroup;

        /// <summary>
        /// Holds every reward object that CreateRewardObject has added to this card.
        /// </summary>
        List<RewardObject> _rewardObjectList = new List<RewardObject>();

        public override void Initialize(LeagueInfoWidgetInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            var rewardedMoneyArray = InitParams.League.FixedReward.Funds;
            // Each index of Funds is cast to ArmoryPriceType, so the array order must match the
            // enum values. Funds {0, 500} yields a single reward: the type with value 1 and amount
            // 500.
            for (var i = 0; i < rewardedMoneyArray.Length; i++)
            {
                if (rewardedMoneyArray[i] <= 0) continue;
                var rewardObject = CreateRewardObject();
                rewardObject.SetReward((ArmoryPriceType)i, rewardedMoneyArray[i]);
            }
            // Layout runs once, after all the reward children exist.
            RewardParent.GetComponent<UIGrid>().Reposition();
            
            BaseGuiController.SetSpriteByHeight(IconSprite, InitParams.League.LeagueSpriteName, true);
            LeagueNameLabel.text = InitParams.League.LeagueName;
            MinRankLabel.text = InitParams.League.RatingMin.ToString();
            Select(false);
        }

        private RewardObject CreateRewardObject()
        {
            // Each reward is a child cloned from the shared prefab in the GUI prefab holder.
            var rewardObject = NGUITools.AddChild<RewardObject>(RewardParent, GuiController.Instance.GuiPrefabHolder.RewardObject.gameObject);
            rewardObject.Initialize(new RewardObject.RewardObjectInitializeParams());
            rewardObject.SetSize(90, 0.7f);
            _rewardObjectList.Add(rewardObject);
            return rewardObject;
        }

        public void Select(bool isSelected)
        {
            SelectionGroup.SetActive(isSelected);
        }

        public class LeagueInfoWidgetInitializeParams : BasePanelObjectInitializeParams
        {
            public Leagues.League League;

            public LeagueInfoWidgetInitializeParams(Leagues.League league)
            {
                League = league;
            }
        }
    }
}

/*
 * Fills the grid claim panel with a league's icon, name and weekly reward, then shows it. The
 * given action becomes the ClaimPanel's one-time click callback.
 */
using Leagues;

namespace Gui.Panels
{
    public class LeagueRewardClaimPanel : GridClaimPanel
    {
        public UISprite IconSprite;
        public UILabel RewardLabel;

        public void Show(League league, System.Action clickAction)
        {
            if (league == null)
            {
                return;
            }

            HideRewards();

            BaseGuiController.SetSpriteByHeight(IconSprite, league.LeagueSpriteName);
            RewardLabel.text = string.Format("{0} {1}", league.LeagueName, Translator.Get("prize\\weekly_reward"));
            // Positive amounts fill reward objects from index 0 in order, so the number of
            // positive entries must not exceed the pool's five objects.
            int rewardObjectIndex = 0;
            int[] rewardFunds = league.FixedReward.Funds;
            for (int i = 0; i < rewardFunds.Length; i++)
            {
                int amount = rewardFunds[i];
                if (amount > 0)
                {
                    var reward = RewardObjectList[rewardObjectIndex];
                    reward.SetReward((ArmoryPriceType)i, amount);

                    rewardObjectIndex++;
                }
            }


            // The label and callback are set before MarkVisible, because showing this panel also
            // shows the ClaimPanel through the base class.
            ClaimPanel claimPanel = BaseGuiController.GetPanel<ClaimPanel>();
            claimPanel.ButtonLabel.text = Translator.Get("menu\\claim");
            claimPanel.ClickCallback = clickAction;

            MarkVisible(true, true);
        }
    }
}

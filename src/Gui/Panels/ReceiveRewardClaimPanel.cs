/*
 * Lists the given currency amounts in the grid's order, sets the shared claim button's label from
 * a translation key, and shows the panel.
 */
using ArrayExtension;

namespace Gui.Panels
{
    public class ReceiveRewardClaimPanel : GridClaimPanel
    {
        /// <summary>
        /// Pairs a currency type with an amount to display.
        /// </summary>
        public class ReceiveInfo
        {
            public ArmoryPriceType ArmoryPrice;

            public int Count;

            public ReceiveInfo(ArmoryPriceType armoryPrice, int count)
            {
                ArmoryPrice = armoryPrice;
                Count = count;
            }
        }

        public void Show(ReceiveInfo[] receiveInfos, string buttonTextKey)
        {
            HideRewards();
            int rewardIndex = 0;
            // Entries fill the grid objects in order from index 0; objects beyond the last entry
            // stay hidden by HideRewards.
            receiveInfos.ForEach(receiveInfo =>
            {
                var rewardObject = RewardObjectList[rewardIndex];
                rewardObject.SetReward(receiveInfo.ArmoryPrice, receiveInfo.Count);
                rewardIndex++;
            });
            var claimPanel = BaseGuiController.GetPanel<ClaimPanel>();
            claimPanel.ButtonLabel.text = Translator.Get(buttonTextKey);
            MarkVisible(true, true);
        }
    }
}

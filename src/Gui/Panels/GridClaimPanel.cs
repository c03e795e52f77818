/*
 * Base for claim panels that show rewards in a grid. Initialize creates a fixed pool of five
 * RewardObjects, and HideRewards deactivates them all before a subclass fills the ones it needs.
 * GetReceiveInfos turns a funds array indexed by ArmoryPriceType into receive entries.
 */
using System.Collections.Generic;
using Gui.Mono;
using UnityEngine;

namespace Gui.Panels
{
    public abstract class GridClaimPanel : BaseClaimPanel
    {
        public GameObject Grid;
        protected List<RewardObject> RewardObjectList = new List<RewardObject>();


        public override void Initialize()
        {
            base.Initialize();

            for (int i = 0; i < 5; i++)
            {
                CreateRewardObject();
            }

            Grid.GetComponent<UIGrid>().Reposition();
        }

        private void CreateRewardObject()
        {
            RewardObject newReward = NGUITools.AddChild<RewardObject>(Grid, GuiController.Instance.GuiPrefabHolder.RewardObject.gameObject);
            newReward.Initialize(new RewardObject.RewardObjectInitializeParams());

            RewardObjectList.Add(newReward);
        }

        protected void HideRewards()
        {
            for (int i = 0; i < RewardObjectList.Count; i++)
            {
                RewardObject reward = RewardObjectList[i];
                reward.SetActive(false);
            }
        }

        public static ReceiveRewardClaimPanel.ReceiveInfo[] GetReceiveInfos(int[] funds)
        {
            List<ReceiveRewardClaimPanel.ReceiveInfo> list = new List<ReceiveRewardClaimPanel.ReceiveInfo>();

            // The array index is the price type, and zero or negative amounts are dropped. For
            // example, {0, 50, 0, 3} gives two entries: type 1 with 50 and type 3 with 3. An empty
            // array gives an empty result, and a null array throws.
            for (int i = 0; i < funds.Length; i++)
            {
                if (funds[i] > 0)
                {
                    list.Add(new ReceiveRewardClaimPanel.ReceiveInfo((ArmoryPriceType)i, funds[i]));
                }
            }

            return list.ToArray();
        }
    }
}

/*
 * Shows one achievement as a panel row. Initialize fills in the name and description, builds one
 * reward child for each positive fund entry, and wires the claim button to send a claim request
 * for this achievement's Id. UpdateInfo then shows the current status held in the init params: it
 * switches between the in-progress, claimable and claimed groups, writes the capped progress text,
 * and hides the row when Show is false. Initialize does not call UpdateInfo, so the status view
 * only appears after a separate UpdateInfo call.
 */
using System.Collections.Generic;
using Achievement;
using NetClient.Packets.MasterServer;
using UnityEngine;

namespace Gui.Mono
{
    public class AchievementObject : BasePanelObject<AchievementObject.AchievementObjectInitializeParams>
    {
        public class AchievementObjectInitializeParams : BasePanelObjectInitializeParams
        {
            public BaseAchievementInfo BaseAchievementInfo;

            public AchievementObjectInitializeParams(BaseAchievementInfo baseAchievementInfo)
            {
                BaseAchievementInfo = baseAchievementInfo;
            }
        }
        
        public UILabel NameLabel;
        public UILabel DescriptionLabel;
        public UILabel ProgressLabel;

        public GameObject RewardParent;

        public GameObject ClaimGroup;
        public UIButton ClaimButton;

        public GameObject ClaimedGroup;

        public GameObject InProgressGroup;

        /// <summary>
        /// Holds the reward children made by CreateRewardObject, in creation order. Initialize
        /// indexes it with rewardCounter, and that index matches the newest child only while the
        /// list starts empty.
        /// </summary>
        private readonly List<RewardObject> _rewardObjectList = new List<RewardObject>();

        public BaseAchievementInfo AchievementInfo
        {
            get { return InitParams.BaseAchievementInfo; }
        }

        public override void Initialize(AchievementObjectInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);
            var baseAchievementInfo = initializeParams.BaseAchievementInfo;
            NameLabel.text = baseAchievementInfo.Name;
            DescriptionLabel.text = baseAchievementInfo.Description;

            int rewardCounter = 0;

            // Funds is indexed by price type, since index i is cast to ArmoryPriceType. Entries of
            // zero or less get no child, so Funds {0, 50, 10} yields two rewards: type 1 with 50
            // and type 2 with 10.
            for (int i = 0; i < baseAchievementInfo.Reward.Funds.Length; i++)
            {
                if (baseAchievementInfo.Reward.Funds[i] <= 0)
                {
                    continue;
                }

                CreateRewardObject();
                var rewardObject = _rewardObjectList[rewardCounter];
                rewardObject.SetReward((ArmoryPriceType) i, baseAchievementInfo.Reward.Funds[i]);
                rewardCounter++;
            }

            // Reposition runs once, after all children exist, so the grid lays them out together.
            RewardParent.GetComponent<UIGrid>().Reposition();

            ClaimButton.onClick.Add(new EventDelegate(() =>
            {
                // The Id is read from the current init params when the button is clicked, not when
                // the handler is added.
                var claimReward = new NCRequestAchievementClaim
                {
                    AchievementId = InitParams.BaseAchievementInfo.Id
                };

                MainController.Instance.Network.MasterServer.SendRequest(claimReward, null, true, true);
            }));
        }

        public void UpdateInfo()
        {
            var baseAchievementInfo = InitParams.BaseAchievementInfo;

            var achievementStatusEnum = baseAchievementInfo.Status;

            // Exactly one group is active for IN_PROGRESS, COMPLETED or CLAIMED; any other status
            // leaves all three hidden.
            InProgressGroup.SetActive(achievementStatusEnum == AchievementStatusEnum.IN_PROGRESS);

            ClaimGroup.SetActive(achievementStatusEnum == AchievementStatusEnum.COMPLETED);

            ClaimedGroup.SetActive(achievementStatusEnum == AchievementStatusEnum.CLAIMED);

            var progressTextColor = achievementStatusEnum == AchievementStatusEnum.IN_PROGRESS
                ? Color.white
                : Color.green;

            // The count is capped at the target and prefixed with an NGUI colour code: white while
            // in progress, green otherwise. So CompletedCount 7 with target 5 shows a green 5/5.
            ProgressLabel.text = string.Format("[{0}]{1}/{2}", NGUIText.EncodeColor(progressTextColor), Mathf.Min(baseAchievementInfo.CompletedCount, baseAchievementInfo.TargetCompletedCount), baseAchievementInfo.TargetCompletedCount);

            gameObject.SetActive(baseAchievementInfo.Show);
        }

        private void CreateRewardObject()
        {
            var rewardObject =
                    NGUITools.AddChild<RewardObject>(RewardParent, GuiController.Instance.GuiPrefabHolder.RewardObject.gameObject);
            rewardObject.Initialize(new RewardObject.RewardObjectInitializeParams());
            rewardObject.SetSize(100, 0.7f);
            _rewardObjectList.Add(rewardObject);
        }

        public AchievementStatusEnum Status
        {
            get
            {
                return InitParams.BaseAchievementInfo.Status;
            }
        }
    }
}

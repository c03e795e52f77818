/*
 * Shows a grid of level-up rewards, triggered in two ways: the global OnLevelUp event, and
 * OnLevelReward while the tutorial is incomplete, in which case the reward is computed and
 * credited here. In the lobby with no level loading, the panel shows at once; otherwise a one-time
 * OnMenuLoadComplete subscription shows it later. Show puts a refill-energy entry in the first
 * grid object, then one entry for each currency with a positive amount.
 */
using Gui.Mono;
using System.Collections;
using UnityEngine;

namespace Gui.Panels
{
    public class LevelUpRewardClaimPanel : GridClaimPanel
    {
        public UILabel LevelLabel;

        public override void Initialize()
        {
            base.Initialize();
            GameEvents.OnLevelUp.Subscribe(GameEventFlag.Global, (GameEvents.LevelUpInfo info) =>
            {
                var reward = info.Reward;
                if (MainController.GameMode == GameMode.Lobby && MainController.Instance.IsLevelLoading == false)
                {
                    Show(reward);
                }
                else
                {
                    // The OneCall subscription fires once, on the next menu load, with the reward
                    // captured from this event.
                    GameEvents.OnMenuLoadComplete.Subscribe(GameEventFlag.OneCall, (GameEvents.EventInfo e) => Show(reward));
                }
            });

            GameEvents.OnLevelReward.Subscribe(GameEventFlag.Global, (GameEvents.RewardInfo rewardInfo) =>
            {
                var state = MainController.GameStates.Player;
                // Subtracting the experience just granted gives the level before the reward; for
                // example, 950 now with a delta of 100 looks up the level for 850.
                var expBeforeReward = state.Funds[ArmoryPriceType.EXPERIENCE] - rewardInfo.DeltaReward[ArmoryPriceType.EXPERIENCE];
                var lastLevel = StaticData.Instance.ExpTableData.GetLevel(expBeforeReward);
                if (MainController.IsTutorialComplete() == false && lastLevel < state.Funds.Level)
                {
                    var reward = StaticData.Instance.ExpTableData.GetReward(state.Funds.Level);
                    var playerLevelReward = new PlayerLevelReward();
                    playerLevelReward.Add(reward);
                    // PVE energy of 100 is credited with the reward, then zeroed before display,
                    // so the positive-fund loop in Show skips it and the fixed refill entry in
                    // slot 0 stands for it.
                    playerLevelReward[ArmoryPriceType.ENERGY_PVE] = 100;
                    MainController.GameStates.Player.Funds.AddReward(playerLevelReward);
                    GameEvents.PlayerFundsChanged();
                    playerLevelReward[ArmoryPriceType.ENERGY_PVE] = 0;
                    if (MainController.GameMode == GameMode.Lobby && MainController.Instance.IsLevelLoading == false)
                    {
                        Show(playerLevelReward);
                    }
                    else
                    {
                        // After a menu load, the panel waits 0.5 s behind the screen lock before
                        // showing.
                        GameEvents.OnMenuLoadComplete.Subscribe(GameEventFlag.OneCall, (GameEvents.EventInfo e) => DelayedShow(playerLevelReward, 0.5f));
                    }
                }
            });

            PreShowEvent.Subscribe(GameEventFlag.Global, (GameEvents.EventInfo info) =>
            {
                var claimPanel = BaseGuiController.GetPanel<ClaimPanel>();
                // The claim panel's button label is shared, so it is reset to the claim text
                // before every show of this panel.
                claimPanel.ButtonLabel.text = Translator.Get("menu\\claim");
            });
        }

        public void DelayedShow(PlayerLevelReward reward, float delay)
        {
            BaseGuiController.StartCoroutine(DelayedShowCoroutine(reward, delay));
        }

        IEnumerator DelayedShowCoroutine(PlayerLevelReward reward, float delay)
        {
            // The lock panel stays visible for the whole delay and is hidden just before Show
            // runs.
            var lockPanel = BaseGuiController.GetPanel<GUICommonScreenLock>();
            lockPanel.MarkVisible(true);
            yield return new WaitForSeconds(delay);
            lockPanel.MarkVisible(false);
            Show(reward);
        }

        public void Show(PlayerLevelReward reward)
        {
            SoundController.Play2DSound(SoundSample.LevelUp);
            LevelLabel.text = MainController.GameStates.Player.Funds.Level.ToString();
            HideRewards();
            // Grid slot 0 is kept for the energy refill, so currency rewards start at index 1.
            RewardObjectList[0].SetRefillEnergy();
            var rewardIndex = 1;
            var funds = reward.Funds;
            for(int fundIndex = 0; fundIndex < funds.Length; fundIndex++)
            {
                if (funds[fundIndex] > 0)
                {
                    var rewardObject = RewardObjectList[rewardIndex];
                    // The array position is cast to ArmoryPriceType, so each position in Funds is
                    // the numeric value of a currency type.
                    rewardObject.SetReward((ArmoryPriceType)fundIndex, funds[fundIndex]);
                    rewardIndex++;
                }
            }

            Grid.GetComponent<UIGrid>().Reposition();
            MarkVisible(true);
        }
    }
}

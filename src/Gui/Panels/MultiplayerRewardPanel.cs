/*
 * Holds the two end-of-battle server packets and opens the first screen of the results sequence
 * once both are present. BattleFinished and BattleReward store the packets in either order,
 * BattleStart clears them, and Show does nothing until both are set; the other result panels read
 * these properties. Show plays the win or defeat sound, writes the result title, animates the
 * experience bar from its pre-battle value and fills one reward slot per positive currency gain.
 * Its button hides it and opens the team table, and hiding it switches the music back to town.
 */
using System.Collections.Generic;
using NetClient.Packets.GameServer;
using NetClient.Packets.MasterServer;
using NetClient.SharedTypes;
using UnityEngine;
using Gui.Mono;

namespace Gui.Panels
{
    public class MultiplayerRewardPanel : BasePanel
    {
        public UILabel BattleResultLabel;
        public UILabel CurrentLevelLabel;
        public UILabel NextLevelLabel;
        public UIProgressBar ExpProgressBar;
        public GameObject RewardParent;
        public UIButton Button;

        /// <summary>
        /// Eight slots are created in Initialize, and Show activates them in order for the rewards
        /// it finds.
        /// </summary>
        private List<RewardObject> _rewardObjectList = new List<RewardObject>();

        /// <summary>
        /// The order in which reward types are offered to the slots. There are twelve types for
        /// eight slots, so when more than eight gains are positive, the later types are not shown.
        /// </summary>
        private ArmoryPriceType[] _priceTypes = new[]
                                                {
                                                    ArmoryPriceType.EXPERIENCE,
                                                    ArmoryPriceType.GOLD,
                                                    ArmoryPriceType.DIAMONDS,
                                                    ArmoryPriceType.VALOR,
                                                    ArmoryPriceType.ARM_M1,
                                                    ArmoryPriceType.ARM_M2,
                                                    ArmoryPriceType.ARM_M3,
                                                    ArmoryPriceType.ARM_M4,
                                                    ArmoryPriceType.ARM_P1,
                                                    ArmoryPriceType.ARM_P2,
                                                    ArmoryPriceType.ARM_P3,
                                                    ArmoryPriceType.ARM_P4,
                                                };

        public NSBattleFinished BattleFinishedInfo { get; private set; }
        public NSBattleReward BattleRewardInfo { get; private set; }

        public override void Initialize()
        {
            base.Initialize();

            for (int i = 0; i < 8; i++)
            {
                var rewardObject = NGUITools.AddChild<RewardObject>(RewardParent, GuiController.Instance.GuiPrefabHolder.RewardObject.gameObject);
                rewardObject.Initialize(
                    new RewardObject.RewardObjectInitializeParams());
                _rewardObjectList.Add(rewardObject);
            }

            Button.onClick.Add(new EventDelegate(() =>
            {
                MarkVisible(false, false);
                BaseGuiController.OpenPanel<MultiplayerEndBattleTablePanel>(false, false);
            }));

            PostShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                // Releases the mouse lock once the panel is visible so the cursor can reach its
                // button.
                MainController.MouseLock = false;
            });

            PreHideEvent.Subscribe(GameEventFlag.Global, info =>
            {
                SoundController.PlayMusic(JukeBox.MusicSignal.Town);
            });
        }

        public void BattleFinished(NSBattleFinished battleFinished)
        {
            BattleFinishedInfo = battleFinished;
        }

        public void BattleReward(NSBattleReward battleReward)
        {
            BattleRewardInfo = battleReward;
        }

        public void BattleStart()
        {
            BattleFinishedInfo = null; 
            BattleRewardInfo = null;
        }

        public void Show()
        {
            if (BattleFinishedInfo == null || BattleRewardInfo == null)
                return;

            var sampleIndex = BattleRewardInfo.Win
                                  ? (int) SoundSample.MissionWin
                                  : (int) SoundSample.MissionDefeat;

            // Silences the music before the one-shot result sound plays.
            SoundController.PlayMusic(JukeBox.MusicSignal.Silence);
            SoundController.Play2DSound((SoundSample)sampleIndex, 1, 1);

            var battleResultTextKey = BattleRewardInfo.Win
                                          ? "battle\\victory"
                                          : "battle\\defeat";

            BattleResultLabel.text = Translator.Get(battleResultTextKey);
            BattleResultLabel.color = Gui.BaseGuiController.GetMultiplayerBattleResultColor(BattleRewardInfo.Win);

            var reward = new PlayerPureReward(BattleRewardInfo.Currency);
           var playerFunds = MainController.GameStates.Player.Funds;

            // Subtracting the reward from current funds gives the start of the animation: 5200
            // held with a 300 gain animates from 4900 to 5200.
            var currentExp = playerFunds[ArmoryPriceType.EXPERIENCE] - reward[ArmoryPriceType.EXPERIENCE];
            TweenValueChange.TweenExpValue(ExpProgressBar, CurrentLevelLabel, NextLevelLabel, currentExp, playerFunds[ArmoryPriceType.EXPERIENCE], 2f, 0.5f);

            // All slots are hidden first so slots from an earlier battle do not stay visible.
            _rewardObjectList.ForEach(r => r.gameObject.SetActive(false));

            var usedRewardObject = 0;
            // The loop stops when all types are checked or all slots are filled. The slot index
            // advances only when a reward is placed, so shown rewards pack together: gold 100,
            // diamonds 0 and valor 5 put gold in slot 0 and valor in slot 1.
            for (int i = 0; i < _priceTypes.Length && usedRewardObject < _rewardObjectList.Count; i++)
            {
                var currentType = _priceTypes[i];

                if (ShowReward(_rewardObjectList[usedRewardObject], reward[currentType], currentType))
                    usedRewardObject++;
            }

            RewardParent.GetComponent<UIGrid>().Reposition();

            BaseGuiController.OpenPanel<MultiplayerRewardPanel>(true, false);
        }

        private bool ShowReward(RewardObject rewardObject, int delta, ArmoryPriceType type)
        {
            // Zero and negative deltas are skipped and leave the slot free for the next type.
            if (delta <= 0)
                return false;

            rewardObject.SetReward(type, delta);
            
            return true;
        }
    }
}

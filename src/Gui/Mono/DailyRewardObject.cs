/*
 * Draws one day tile of a daily reward strip and animates it in and out. Its look comes from
 * comparing the tile's Index with the player's DailyRewardDay: earlier days appear claimed, the
 * matching day claimable, and later days default. Initialize joins the tile to a toggle group and
 * wires the toggle to a selection highlight and to a caller callback. InitializeAnimation then
 * staggers the tile's show and hide tweens by its index.
 */
#region

using System;
using ArrayExtension;
using UnityEngine;

#endregion

namespace Gui.Mono
{
    public class DailyRewardObject : BasePanelObject<DailyRewardObject.DailyRewardObjectInitializeParams>
    {
        public DailyRewardColorScheme DefaultColorScheme;
        public DailyRewardColorScheme ClaimColorScheme;
        public DailyRewardColorScheme ClaimedColorScheme;

        public UIWidget[] FrameWidgets;
        public UIWidget[] BackWidgets;

        public TweenAlpha SelectionTweenAlpha;
        public GameObject ClaimGroup;
        public GameObject ClaimedGroup;

        public UILabel DayLabel;

        public UIToggle Toggle;
        public float AnimationDelay;
        public float PositionOffsetHeight;

        public override void Initialize(DailyRewardObjectInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            Toggle.group = InitParams.ToggleGroup;
            Toggle.startsActive = InitParams.IsStartActive;

            // Handlers run in the order added, so the highlight changes before the caller's
            // callback sees the new value.
            Toggle.onChange.Add(new EventDelegate(() => Select(Toggle.value)));
            Toggle.onChange.Add(new EventDelegate(() => InitParams.OnToggleChange(Toggle.value)));

            // Plays the highlight tween backwards so the tile starts unhighlighted.
            Select(false);

            UpdateInfo();
        }

        public void InitializeAnimation(float showDelay)
        {
            var groups = GetComponents<TweenAnimationGroup>();
            groups.ForEach(g =>
            {
                g.TweenerInfos.ForEach(t =>
                {
                    // Delay is reassigned for every tweener, so adding showDelay does not pile up
                    // across a group. With AnimationDelay 0.1, Index 3 and showDelay 0.5, a show
                    // group waits 0.8 and a hide group 0.3. A group with no tweeners keeps its old
                    // delay.
                    g.Delay = AnimationDelay*InitParams.Index;
                    if (g.IsShowGroup)
                    {
                        g.Delay += showDelay;
                    }

                    if (t.Tweener is TweenPosition)
                    {
                        var targetTweener = t.Tweener as TweenPosition;
                        // Only y is replaced; x and z keep the tile's local position. Show tweens
                        // rise from -PositionOffsetHeight to the tweener's current value, and hide
                        // tweens go from the current value to +PositionOffsetHeight.
                        Vector3 currentPosition = transform.localPosition;

                        if (g.IsShowGroup)
                        {
                            currentPosition.y = -PositionOffsetHeight;
                            targetTweener.from = currentPosition;
                            targetTweener.SetEndToCurrentValue();
                        }
                        else
                        {
                            currentPosition.y = PositionOffsetHeight;
                            targetTweener.to = currentPosition;
                            targetTweener.SetStartToCurrentValue();
                        }
                    }
                });
            });
        }

        public void UpdateInfo()
        {
            // Index is zero-based, so the tile with Index 0 is labelled day 1.
            DayLabel.text = string.Format("{0} {1}", Translator.Get("dr\\day_x"), InitParams.Index + 1);

            DailyRewardColorScheme dailyRewardColorScheme = DefaultColorScheme;

            // The two checks can't both hold. With DailyRewardDay 2, indices 0 and 1 use the
            // claimed scheme, 2 the claim scheme, and 3 and up the default.
            if (InitParams.Index < MainController.GameStates.Player.DailyRewardDay)
            {
                dailyRewardColorScheme = ClaimedColorScheme;
            }

            if (InitParams.Index == MainController.GameStates.Player.DailyRewardDay)
            {
                dailyRewardColorScheme = ClaimColorScheme;
            }

            // Both groups follow the same two comparisons, so at most one of them is active.
            ClaimGroup.SetActive(InitParams.Index == MainController.GameStates.Player.DailyRewardDay);
            ClaimedGroup.SetActive(InitParams.Index < MainController.GameStates.Player.DailyRewardDay);

            ChangeColor(dailyRewardColorScheme);
        }

        private void ChangeColor(DailyRewardColorScheme colorScheme)
        {
            FrameWidgets.ForEach(w => BaseGuiController.ChangeColorWithoutAlpha(w, colorScheme.FrameColor));
            BackWidgets.ForEach(w => BaseGuiController.ChangeColorWithoutAlpha(w, colorScheme.BackColor));
        }

        private void Select(bool isSelected)
        {
            SelectionTweenAlpha.Play(isSelected);
        }

        public class DailyRewardObjectInitializeParams : BasePanelObjectInitializeParams
        {
            public int ToggleGroup;
            public bool IsStartActive;
            public int Index;
            public Action<bool> OnToggleChange;

            public DailyRewardObjectInitializeParams(int toggleGroup, bool isStartActive, int index, Action<bool> onToggleChange)
            {
                ToggleGroup = toggleGroup;
                IsStartActive = isStartActive;
                Index = index;
                OnToggleChange = onToggleChange;
            }
        }

        [Serializable]
        public class DailyRewardColorScheme
        {
            public Color FrameColor;
            public Color BackColor;
        }
    }
}

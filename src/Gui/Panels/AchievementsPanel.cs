/*
 * Builds one list row per achievement from the achievement manager, sorts the rows by status, and
 * shows only the rows whose time type matches the one given to Show. Rows are created once in
 * Initialize and kept in _achievementList. Later updates refresh and re-filter those same rows
 * instead of rebuilding them. Achievement updates and each PreShow both run UpdateInfo. PreShow
 * also pushes the panel onto the top panel's stack and rewinds the scroll view.
 */
using System;
using System.Collections.Generic;
using Achievement;
using ArrayExtension;
using Gui.Mono;
using UnityEngine;

namespace Gui.Panels
{
    public class AchievementsPanel : BasePanel
    {
        public GameObject AchievementParent;
        public UIScrollView ScrollView;


        private readonly List<AchievementObject> _achievementList = new List<AchievementObject>();

        /// <summary>
        /// Holds the enum's default value until Show is first called, so any filtering done before
        /// then matches rows against that default.
        /// </summary>
        private AchievementTimeType _currentAchievementTimeType;

        public override void Initialize()
        {
            base.Initialize();

            AddSubPanel(BaseGuiController.GetPanel<BackgroundPanel>());


            var achievementGrid = AchievementParent.GetComponent<UIGrid>();
            // Compares the second row to the first, so the grid orders rows by descending Status
            // value.
            achievementGrid.onCustomSort = (transform1, transform2) =>
            {
                AchievementObject achievement1 = transform1.GetComponent<AchievementObject>();
                AchievementObject achievement2 = transform2.GetComponent<AchievementObject>();

                return achievement2.Status.CompareTo(achievement1.Status);
            };
            achievementGrid.sorting = UIGrid.Sorting.Custom;

            IEnumerable<BaseAchievementInfo> achievementInfos = AchievementManager.Instance.GetAchievementInfos();
            foreach (BaseAchievementInfo achievementInfo in achievementInfos)
            {
                CreateAchievement(achievementInfo);
            }

            achievementGrid.Reposition();

            ResizeAchievements();


            GameEvents.OnAchievementUpdate.Subscribe(GameEventFlag.Global, info =>
            {
                UpdateInfo();
            });

            // Two PreShow handlers are registered. This one pushes the panel onto the top panel's
            // stack; the next one refreshes the rows and scrolls back to the start.
            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                TopPanel topPanel = BaseGuiController.GetPanel<TopPanel>();
                
                topPanel.AddPanelToStack(this);
            });

            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                UpdateInfo();
                ScrollView.ResetPosition();
            });
        }

        public void Show(AchievementTimeType achievementTimeType)
        {
            _currentAchievementTimeType = achievementTimeType;
            // Opened from the other tab, the panel is already shown and gets no PreShow.
            UpdateInfo();

            BaseGuiController.OpenPanel<AchievementsPanel>(true, false);
        }

        private void CreateAchievement(BaseAchievementInfo baseAchievementInfo)
        {
            AchievementObject achievementObject = NGUITools.AddChild<AchievementObject>(AchievementParent, GuiController.Instance.GuiPrefabHolder.AchievementObject.gameObject);
            achievementObject.Initialize(new AchievementObject.AchievementObjectInitializeParams(baseAchievementInfo));

            _achievementList.Add(achievementObject);
        }

        public void UpdateInfo()
        {
            // Every row is refreshed first, then shown only if its time type equals the current
            // one. The grid is repositioned afterwards so it lays out again with the new set of
            // visible rows.
            _achievementList.ForEach(achievement => achievement.UpdateInfo());
            _achievementList.ForEach(achievement => achievement.gameObject.SetActive(achievement.AchievementInfo.AchievementTimeType == _currentAchievementTimeType));

            AchievementParent.GetComponent<UIGrid>().Reposition();
        }

        private void ResizeAchievements()
        {
            // The inset from the scroll view's edges is its clip softness rounded to whole pixels.
            // For example, a softness of 12.4 gives a left offset of +12 and a right offset of
            // -12, so each row spans the view minus the soft edge on both sides.
            int anchorValue = Mathf.RoundToInt(ScrollView.panel.clipSoftness.x);
            _achievementList.ForEach(achievement =>
            {
                UIWidget widget = achievement.GetComponent<UIWidget>();
                widget.leftAnchor.target = widget.rightAnchor.target = ScrollView.transform;
                widget.rightAnchor.absolute = -(widget.leftAnchor.absolute = anchorValue);

                // GetComponentsInChildren includes the row's own widget, so it and all its child
                // widgets recompute their anchors against the new targets.
                UIWidget[] widgets = widget.GetComponentsInChildren<UIWidget>();
                widgets.ForEach(w =>
                {
                    w.UpdateAnchors();
                });
            });
        }
    }
}

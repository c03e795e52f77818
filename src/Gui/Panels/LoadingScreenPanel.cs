/*
 * Shows a loading screen whose progress bar follows game events, and fills in mission or survival
 * details before it appears. The base panel keeps a single target value: progress events move it,
 * level-load completion sets it to 1, and Update eases the bar toward it each frame. The derived
 * panel builds its objective rows once in Initialize and reuses them. Its LoadMission and
 * LoadSurvive methods set the description text and the active group before making the panel
 * visible.
 */
using System.Collections.Generic;
using Gui.Mono;
using UnityEngine;
using Common.CustomExtensions.Unity;

namespace Gui.Panels
{
    /// <summary>
    /// Loading screen whose bar eases toward the latest reported progress.
    /// </summary>
    public class BaseLoadingPanel : BasePanel
    {
        public UIProgressBar LoadingProgressBar;
        public float ProgressBarSmoothTime;

        private float _target;

        public override void Initialize()
        {
            base.Initialize();

            // Resetting before each show starts a new load from an empty bar, not from the
            // previous load's full value.
            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                ResetProgress();
            });

            PostShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                // Once shown, every other panel is hidden.
                BaseGuiController.HideAll(this);
            });

            GameEvents.OnLoadingProgressChanged.Subscribe(GameEventFlag.Global, info =>
            {
                SetLoadingProgressTarget(info.Progress);
            });

            GameEvents.OnLevelLoadComplete.Subscribe(GameEventFlag.Global, info =>
            {
                // Load completion forces the target to 1 whatever progress was last reported, so
                // the bar always finishes filling.
                SetLoadingProgressTarget(1);
            });
        }

        private void Update()
        {
            // Frame-rate-dependent easing: each frame closes this fraction of the gap, so 0
            // freezes the bar and 1 jumps to the target.
            LoadingProgressBar.value = Mathf.Lerp(LoadingProgressBar.value, _target, ProgressBarSmoothTime);
        }

        public void SetLoadingProgressTarget(float target)
        {
            _target = target;
        }

        protected void ResetProgress()
        {
            // Both the bar and the target are zeroed, so Update does not ease back toward an old
            // target.
            LoadingProgressBar.value = _target = 0f;
        }
    }

    public class LoadingScreenPanel : BaseLoadingPanel
    {
        public UILabel MissionDescriptionLabel;

        public GameObject MissionGroup;
        public GameObject ObjectiveInfoParent;

        public GameObject SurviveGroup;

        private List<Mono.ObjectiveInfo> _objectiveInfoList = new List<Mono.ObjectiveInfo>();

        public override void Initialize()
        {
            base.Initialize();

            // Three objective rows are made once and reused for every mission.
            const int count = 3;

            for (int i = 0; i < count; i++)
            {
                Mono.ObjectiveInfo info = ObjectiveInfoParent.AddChild<Mono.ObjectiveInfo>(GuiController.Instance.GuiPrefabHolder.ObjectiveInfo.gameObject);
                info.SetSize(60, 34);
                info.SetWidth(420);
                info.Widget.pivot = UIWidget.Pivot.Center;
                _objectiveInfoList.Add(info);
            }
            // The grid lays out the new rows once, after all three have been added.
            ObjectiveInfoParent.GetComponent<UIGrid>().Reposition();
        }

        public void LoadMission(LevelObjectDescriptor levelObject)
        {
            MissionDescriptionLabel.text = Translator.Get(levelObject.LevelDescription);
            BaseGuiController.FillObjectiveInfo(_objectiveInfoList, levelObject);
            SwitchGroup(GameMode.RegularBattle);
            MarkVisible(true, true);
        }

        public void LoadSurvive()
        {
            // The survival text comes from a fixed translation key, while missions use the level's
            // own description key.
            MissionDescriptionLabel.text = Translator.Get("surv\\surv_long");
            SwitchGroup(GameMode.Challenge);
            MarkVisible(true, true);
        }

        private void SwitchGroup(GameMode gameMode)
        {
            // Only the group for the given mode is active; other modes turn off both groups.
            MissionGroup.SetActive(gameMode == GameMode.RegularBattle);
            SurviveGroup.SetActive(gameMode == GameMode.Challenge);
        }
    }
}

/*
 * Shows one mission as a selectable map tile with its screenshot, number, objective marks, lock
 * state and boss marker. Initialize creates three objective sprites and hooks the button to the
 * caller's click action. Set then fills the tile from a LevelObjectDescriptor and the player's
 * saved stats for that level. Select plays the selection tween; when selecting, it waits two
 * frames and then calls OnClick on the tile's CustomUICenterOnClick component. The selection frame
 * sprite is picked from a static table keyed by the currently active level difficulty database.
 */
namespace Gui.Mono
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class MapObject : BasePanelObject<MapObject.MapObjectInitializeParams>
    {
        public const string FrameNormalSpriteName = "frame_mission_normal";
        public const string FrameHardSpriteName = "frame_mission_hard";
        public const string FrameVeryHardSpriteName = "frame_mission_veryHard";

        public UITexture MapTexture;

        public GameObject InfoGroup;
        public UILabel Label;
        public GameObject ObjectiveParent;
        public GameObject BossGroup;

        public TweenAlpha SelectionTweenAlpha;
        public UISprite SelectionSprite;

        public GameObject LockedGroup;
        public UILabel ObjectiveRequiredCountLabel;
        public UISprite ObjectiveSprite;

        public CenteredGrid Grid;

        public UIButton Button;

        private List<UISprite> _objectiveSpriteList = new List<UISprite>();

        /// <summary>
        /// The static constructor fills this once with the three difficulty databases; Set indexes
        /// it directly, so an active database other than DEFAULT, HARD or VERYHARD throws
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<StateLevels.ELevelDatabase, string> _selectionFrameSpriteDictionary;

        /// <summary>
        /// The tile's position in its campaign, read from InitParams.
        /// </summary>
        public int Index { get { return this.InitParams.Index; } }

        static MapObject()
        {
            var dic = new Dictionary<StateLevels.ELevelDatabase, string>();
            dic.Add(StateLevels.ELevelDatabase.DEFAULT, FrameNormalSpriteName);
            dic.Add(StateLevels.ELevelDatabase.HARD, FrameHardSpriteName);
            dic.Add(StateLevels.ELevelDatabase.VERYHARD, FrameVeryHardSpriteName);
            _selectionFrameSpriteDictionary = dic;
        }

        public override void Initialize(MapObjectInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            // Three slots are created up front; Set fills only as many as the level has
            // objectives.
            for (int i = 0; i < 3; i++)
            {
                this.CreateObjectiveSprite();
            }
            ObjectiveParent.GetComponent<UIGrid>().Reposition();

            // ClickAction is called directly, so callers must supply a non-null action.
            this.Button.onClick.Add(new EventDelegate(() => { initializeParams.ClickAction(this); }));

            Select(false);
        }

        public void Set(LevelObjectDescriptor levelObject)
        {
            // Both parts are shown one-based: campaign 0, tile 4 reads "1 - 5".
            Label.text = $"{this.InitParams.GetCampaignIndexFunc() + 1} - {this.Index + 1}";
            MapTexture.mainTexture = levelObject.LevelScreen;
            // Any lock state other than UNLOCK shows the locked group instead of the info group.
            Lock(levelObject.LevelLockState != LevelLockStateEnum.UNLOCK);

            var levelInfo = MainController.GameStates.Levels.Info(levelObject.LevelName);

            for (int i = 0; i < 3; i++)
            {
                // Slots past the level's objective count are left unchanged.
                if (i < levelObject.Objectives.Length)
                {
                    var sprite = this._objectiveSpriteList[i];
                    // An objective counts as done only when the stats array exists, reaches index
                    // i and holds true there; a null or shorter array shows it as unfinished.
                    var isFull = levelInfo.Stats.FinishedObjectives != null && levelInfo.Stats.FinishedObjectives.Length > i && levelInfo.Stats.FinishedObjectives[i];
                    GuiController.SetCompliteObjective(sprite, isFull);
                }
            }

            this.ObjectiveRequiredCountLabel.text = levelObject.ObjectivesRequiredCount.ToString();
            // The required-count icon is always drawn in its completed style next to the count.
            GuiController.SetCompliteObjective(this.ObjectiveSprite, true);
            this.Grid.Reposition();

            this.SelectionSprite.spriteName = _selectionFrameSpriteDictionary[MainController.GameStates.Levels.LevelActiveDatabase];

            this.BossGroup.SetActive(levelObject.HasBoss);
        }

        public void Select(bool selected)
        {
            this.SelectionTweenAlpha.Play(selected);

            if (selected)
            {
                // StartCoroutine needs an active GameObject, so selecting a hidden tile does not
                // reach the centering step.
                StartCoroutine(this.WaitScrollView());
            }
        }

        private IEnumerator WaitScrollView()
        {
            // The two yields delay the centering click by two frames after selection.
            yield return null;
            yield return null;
            this.GetComponent<CustomUICenterOnClick>().OnClick();
        }

        public void Lock(bool isLocked)
        {
            this.LockedGroup.SetActive(isLocked);
            this.InfoGroup.SetActive(!isLocked);
        }

        public void SetActive(bool isActive)
        {
            this.gameObject.SetActive(isActive);
        }

        private void CreateObjectiveSprite()
        {
            var sprite = NGUITools.AddChild<UISprite>(this.ObjectiveParent, GuiController.Instance.GuiPrefabHolder.MapObjectObjective);
            this._objectiveSpriteList.Add(sprite);
        }

        public class MapObjectInitializeParams : BasePanelObjectInitializeParams
        {
            public int Index;
            public Action<MapObject> ClickAction;
            public Func<int> GetCampaignIndexFunc;

            public MapObjectInitializeParams(int index, Action<MapObject> clickCallback, Func<int> getCampaignIndexFunc)
            {
                this.Index = index;
                this.ClickAction = clickCallback;
                this.GetCampaignIndexFunc = getCampaignIndexFunc;
            }
        }
    }
}

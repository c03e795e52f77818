/*
 * Hosts the battle HUD and wires its sub-controllers and neighbouring panels to the game.
 * Initialize sets up each controller and forwards button callbacks from the action panel and HUD
 * controller to the public Action fields set by the owner. It also subscribes to level events:
 * load opens the HUD and fades the screen, reward shows victory or defeat, and leaving manual
 * weapon control reopens the HUD. PreShow resets the controllers and shows the assigned panels,
 * while PreHide hides them and clears input. Inventory filter state is kept in static fields, so
 * single items can later be updated with the same rule.
 */
namespace Gui.Panels
{
    using AckSystem;
    using ArrayExtension;
    using JetBrains.Annotations;
    using System;
    using System.Collections;
    using System.Linq;
    using UnityEngine;

    public class HudPanel : BasePanel
    {
        /// <summary>
        /// These hold the last filter mode and on/off state applied by UpdateInventoryFilterMode;
        /// UpdateInventoryItemState reads them to apply the same rule to one item.
        /// </summary>
        public static AckButtonItemActiveChange.ButtonActionType InventoryFilterMode;
        public static bool IsInventoryHideModeActive;
        private EnemyMarkersPanel _markerPanel;
        private BattleActionPanel _actionPanel;
        public Action CoverAction;
        public Action MoveToLeftCoverAction;
        public Action MoveToRightCoverAction;
        public Action ReloadAction;
        public Action ToMenuAction;
        public Action<int> UseInventoryObjectAction;
        private float _lastUpdateTime;
        public BasePanel[] AssignPanels;
        [NotNull]
        public BattlePersonInfoController BattlePersonInfoController;
        [NotNull]
        public BonusInfoController BonusInfoController;
        [NotNull]
        public DamageDirectionController DamageDirectionController;
        [NotNull]
        public DamageMessageController DamageMessageController;
        [NotNull]
        public HazardController HazardController;
        [NotNull]
        public HudController HudController;
        [NotNull]
        public RageInfoController RageInfoController;
        [NotNull]
        public TweenAlpha FadeScreenTweenAlpha;
        /// <summary>
        /// Seconds between HudController updates in Update, measured on scaled time; a value of 0
        /// updates it every frame.
        /// </summary>
        public float UpdateFrequente;
        [NotNull]
        public UIPanel SniperScopePanel;

        private void ChangeActiveAssignPanels(bool isActive)
        {
            // Each assigned panel's visibility follows isActive, with this HUD passed to
            // ChangeBlockRef, so the panels show on PreShow and hide on PreHide along with the
            // HUD.
            this.AssignPanels.ForEach<BasePanel>(delegate (BasePanel panel) {
                panel.ChangeBlockRef(isActive, this);
                panel.MarkVisible(isActive, false);
            });
        }

        private IEnumerator DefferedFade()
        {
            // Waits 0.1 seconds of scaled time before playing the fade tween in reverse.
            yield return new WaitForSeconds(0.1f);
            this.Fade(false);
        }

        public void Fade(bool fadeIn)
        {
            // True plays the screen fade tween forward; false plays it in reverse.
            this.FadeScreenTweenAlpha.Play(fadeIn);
        }

        public override void Initialize()
        {
            base.Initialize();
            BattleRewardPanel panel = base.BaseGuiController.GetPanel<BattleRewardPanel>();
            panel.ExitAction = delegate (){
                // The reward panel's exit goes back to the menu through ToMenuAction, so that
                // action must be assigned before the panel exits.
                this.ToMenuAction();
            };
            this._markerPanel = base.BaseGuiController.GetPanel<EnemyMarkersPanel>();
            this._actionPanel = base.BaseGuiController.GetPanel<BattleActionPanel>();
            this.DamageDirectionController.Initialize();
            this.DamageMessageController.Initialize();
            this.HazardController.Initialize();
            this.BonusInfoController.Initialize();
            this.RageInfoController.Initialize();
            this.BattlePersonInfoController.Initialize();
            this.HudController.Initialize();
            // Inventory clicks and cover moves from the HUD controller are forwarded to the
            // owner's Action fields, which must be assigned before the buttons are used.
            this.HudController.InventoryItemClickAction = delegate (int index) {
                this.UseInventoryObjectAction(index);
            };
            // Cover input is ignored while the action panel reports that fire input is held.
            this._actionPanel.CoverAction = delegate () {
                if (!this._actionPanel.FireInput)
                {
                    this.CoverAction();
                }
            };
            this._actionPanel.ReloadAction = delegate () {
                this.ReloadAction();
            };
            this.HudController.MoveToLeftCoverAction = delegate () {
                this.MoveToLeftCoverAction();
            };
            this.HudController.MoveToRightCoverAction = delegate () {
                this.MoveToRightCoverAction();
            };
            // The static acknowledgement hook applies the requested filter to the inventory and
            // then reports success back on the change object.
            AckButtonItemActiveChange.InvokeAckAction = delegate (AckButtonItemActiveChange change) {
                this.UpdateInventoryFilterMode(change.State, change.ActionType);
                change.AckActionStatus = AckActionStatus.Succeded;
            };
            GameEvents.OnLevelReward.Subscribe(GameEventFlag.Global, delegate (GameEvents.RewardInfo rewardInfo) {
                // Music stops and the HUD is hidden for both outcomes before the code branches.
                SoundController.PlayMusic(JukeBox.MusicSignal.Silence);
                this.HudController.SetVisibleHud(this, false);
                if (rewardInfo.Completed)
                {
                    switch (MainController.GameMode)
                    {
                        case GameMode.RegularBattle:
                            base.BaseGuiController.StartCoroutine(this.ShowReward(rewardInfo));
                            break;

                        case GameMode.Challenge:
                            // In Challenge mode a completed level advances the wave counter and
                            // returns straight to the menu without a reward screen.
                            MainController.GameStates.Levels.ChallengeWave++;
                            this.ToMenuAction();
                            break;
                    }
                }
                else
                {
                    // On failure the screen fades in and the failed panel opens, but only in
                    // RegularBattle; other modes just fade.
                    SoundController.Play2DSound(SoundSample.MissionDefeat, 1f, 1f);
                    this.Fade(true);
                    GameMode mode = MainController.GameMode;
                    if (mode == GameMode.RegularBattle)
                    {
                        base.BaseGuiController.GetPanel<BattleFailedPanel>().MarkVisible(true, false);
                    }
                }
            });
            GameEvents.OnLevelCleanUp.Subscribe(GameEventFlag.Global, delegate (GameEvents.EventInfo e) {
                HudPanel.IsInventoryHideModeActive = false;
            });
            // Two handlers share OnLevelLoadComplete: this one resets the hide mode and starts
            // battle music, and the next one sets up the camera and the HUD.
            GameEvents.OnLevelLoadComplete.Subscribe(GameEventFlag.Global, delegate (GameEvents.LevelSettingsInfo e) {
                HudPanel.IsInventoryHideModeActive = false;
                SoundController.PlayMusic(JukeBox.MusicSignal.Battle);
            });
            GameEvents.OnLevelLoadComplete.Subscribe(GameEventFlag.Global, delegate (GameEvents.LevelSettingsInfo info) {
                // Exactly one camera in Camera.allCameras must be named "Main Camera", because
                // Enumerable.Single throws when there are none or several.
                this.SetPlayerCamera(Enumerable.Single<Camera>(Camera.allCameras, delegate (Camera cam) {
                    return cam.name == "Main Camera";
                }));
                if (info.Settings != null)
                {
                    foreach (AckManager manager in info.Settings.GetComponentsInChildren<AckManager>())
                    {
                        // Any AckManager with CustomLoadHide ends the handler early, so the HUD is
                        // not opened and the deferred fade never starts.
                        if ((manager != null) && manager.CustomLoadHide)
                        {
                            return;
                        }
                    }
                }
                // Other game modes skip opening the HUD here but still hide the move arrow and
                // start the fade.
                switch (MainController.GameMode)
                {
                    case GameMode.RegularBattle:
                    case GameMode.Challenge:
                        base.BaseGuiController.OpenPanel<HudPanel>(true, false);
                        break;
                }
                this.HudController.SetVisibleMoveArrow(false, false);
                base.BaseGuiController.StartCoroutine(this.DefferedFade());
            });
            GameEvents.OnWeaponSystemManualControl.Subscribe(GameEventFlag.Global, delegate (GameEvents.WeaponSystemInfo info) {
                // Leaving manual weapon control, signalled by no weapon system or a None type,
                // reopens the HUD.
                if ((info.WeaponSystem == null) || (info.WeaponSystem.WeaponType == BaseWeaponSystem.WeaponSystemType.None))
                {
                    base.BaseGuiController.OpenPanel<HudPanel>(true, false);
                }
            });
            PreShowEvent.Subscribe(GameEventFlag.Global, delegate (GameEvents.EventInfo info) {
                this.OnShow();
            });
            PreHideEvent.Subscribe(GameEventFlag.Global, delegate (GameEvents.EventInfo info) {
                this.ChangeActiveAssignPanels(false);
                // Fire input and dragging are cleared so that no held input carries over while the
                // HUD is hidden.
                this._actionPanel.FireInput = false;
                GuiController.Instance.InputManager.Drag_INTERNAL(false);
            });
        }

        private void OnShow()
        {
            // Resets the cover button, damage indicators, rampage and sniper scope before the
            // assigned panels become visible again.
            this.SetActiveCoverButton(false);
            this.DamageDirectionController.HideAll();
            this.DamageMessageController.HideAll();
            this.RageInfoController.Rampage(false);
            this.HazardController.OnShow();
            this.SetActiveSniperScope(false);
            this.RageInfoController.OnShow();
            this.BonusInfoController.OnShow();
            this.HudController.OnShow();
            this.ChangeActiveAssignPanels(true);
        }

        [PublicAPI]
        public void SetActiveCoverButton(bool isActive)
        {
            this._actionPanel.SetActiveButton(this._actionPanel.CoverButton.GetComponent<UIWidget>(), isActive);
        }

        public void SetActiveSniperScope(bool isActive)
        {
            // The scope is shown by alpha alone, and the crosshair panel is shown only while the
            // scope is off.
            this.SniperScopePanel.alpha = isActive ? 1f : 0f;
            this.BaseGuiController.GetPanel<CrosshairPanel>().MarkVisible(!isActive, false);
        }

        [PublicAPI]
        public void SetHealthBar(IMarkerComponent markerComponent)
        {
            this._markerPanel.ShowHealthBar(markerComponent);
        }

        [PublicAPI]
        public void SetPlayerCamera(Camera camera)
        {
            this._markerPanel.SetPlayerCamera(camera);
            this.DamageDirectionController.SetPlayerCamera(camera);
            this.DamageMessageController.SetPlayerCamera(camera);
            // The check stops repeated calls for the same camera from adding more than one
            // CameraFader.
            if (!camera.GetComponent<CameraFader>())
            {
                camera.gameObject.AddComponent<CameraFader>();
            }
        }

        private IEnumerator ShowReward(GameEvents.RewardInfo rewardInfo)
        {
            // Waits for the taunt length minus the fade duration on the unscaled clock; a 3 s
            // taunt with a 1 s fade waits 2 s, while a taunt no longer than the fade shows the
            // rewards at once.
            float delay = rewardInfo.TauntLength - this.FadeScreenTweenAlpha.duration;
            if (delay > 0f)
            {
                float endWait = UnityEngine.Time.unscaledTime + delay;
                while (UnityEngine.Time.unscaledTime < endWait)
                {
                    yield return null;
                }
            }
            SoundController.Play2DSound(SoundSample.MissionWin, 1f, 1f);
            BattleRewardPanel battlePanel = base.BaseGuiController.GetPanel<BattleRewardPanel>();
            battlePanel.ShowRewards(rewardInfo);
        }

        public static void UpdateInventoryItemState(InventoryItemScript item)
        {
            Action<InventoryItemScript> updateAction = null;
            // Re-applies the stored filter to a single item using the static mode and state, with
            // the same per-item rules as UpdateInventoryFilterMode.
            switch (InventoryFilterMode)
            {
                case AckButtonItemActiveChange.ButtonActionType.BLOCK:
                    updateAction = delegate (InventoryItemScript inventoryItem) {
                        inventoryItem.SetBlocked(IsInventoryHideModeActive);
                    };
                    break;

                case AckButtonItemActiveChange.ButtonActionType.HIDE:
                    updateAction = delegate (InventoryItemScript inventoryItem) {
                        inventoryItem.SetActive(!inventoryItem.IsEmpty && !IsInventoryHideModeActive);
                    };
                    break;

                case AckButtonItemActiveChange.ButtonActionType.OPERATOR_MODE:
                    updateAction = delegate (InventoryItemScript inventoryItem) {
                        if (!IsInventoryHideModeActive)
                        {
                            inventoryItem.SetActive(!inventoryItem.IsEmpty);
                        }
                        else if (inventoryItem.InventoryObject != null)
                        {
                            ItemObject alternativeObject = StaticData.Instance.ItemObjectData.GetItemObject(inventoryItem.InventoryObject.ItemObject);
                            inventoryItem.SetActive(!inventoryItem.IsEmpty && !string.IsNullOrEmpty(alternativeObject.AlternativeSpriteName));
                        }
                    };
                    break;
            }
            updateAction(item);
        }

        public void Update()
        {
            // HudController updates at most once per UpdateFrequente seconds of scaled time, so
            // 0.25 gives about four updates a second, while BonusInfoController updates every
            // frame.
            if (UnityEngine.Time.time >= this._lastUpdateTime)
            {
                this._lastUpdateTime = UnityEngine.Time.time + this.UpdateFrequente;
                this.HudController.Update();
            }
            this.BonusInfoController.Update();
        }

        [PublicAPI]
        public void UpdateInventoryFilterMode(bool state, AckButtonItemActiveChange.ButtonActionType type)
        {
            // An unchanged state and mode return without touching the items.
            if (state == IsInventoryHideModeActive && type == InventoryFilterMode)
            {
                return;
            }
            IsInventoryHideModeActive = state;
            InventoryFilterMode = type;
            Action<InventoryItemScript> updateAction = null;
            switch (type)
            {
                // BLOCK marks every item as blocked while the mode is on.
                case AckButtonItemActiveChange.ButtonActionType.BLOCK:
                    updateAction = delegate (InventoryItemScript inventoryItem) {
                        inventoryItem.SetBlocked(state);
                    };
                    break;

                // HIDE shows only non-empty items, and hides all of them while the mode is on.
                case AckButtonItemActiveChange.ButtonActionType.HIDE:
                    updateAction = delegate (InventoryItemScript inventoryItem) {
                        inventoryItem.SetActive(!inventoryItem.IsEmpty && !state);
                    };
                    break;

                // OPERATOR_MODE shows non-empty items when it is off; when it is on, it shows only
                // non-empty items whose item data has an alternative sprite name, and leaves items
                // with no inventory object as they are.
                case AckButtonItemActiveChange.ButtonActionType.OPERATOR_MODE:
                    updateAction = delegate (InventoryItemScript inventoryItem) {
                        if (!state)
                        {
                            inventoryItem.SetActive(!inventoryItem.IsEmpty);
                        }
                        else if (inventoryItem.InventoryObject != null)
                        {
                            ItemObject alternativeObject = StaticData.Instance.ItemObjectData.GetItemObject(inventoryItem.InventoryObject.ItemObject);
                            inventoryItem.SetActive(!inventoryItem.IsEmpty && !string.IsNullOrEmpty(alternativeObject.AlternativeSpriteName));
                        }
                    };
                    break;
            }
            this.HudController.InventoryItemList.ForEach(updateAction);
        }
    }
}

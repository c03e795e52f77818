/*
 * Wires the battle HUD's reload, cover and fire buttons to tint feedback and game input once
 * Initialize runs. Reload and cover invoke their Action fields on click. Fire only tracks press
 * and release in FireInput, so holding the button is what matters there. Level cleanup and
 * level-load events clear FireInput, and level load also shows all three buttons again and resets
 * the fire tint. The ack system can show or hide any one button, chosen by enum.
 */
using System;
using AckSystem;
using UnityEngine;

namespace Gui.Panels
{
    public class BattleActionPanel : BasePanel
    {
        public UIEventTrigger ReloadButton;
        public UIEventTrigger CoverButton;
        public UIEventTrigger FireButton;
        /// <summary>
        /// Tint applied while a button is held. Release sets the widget back to white, which also
        /// overwrites any grey set by SetActiveButton.
        /// </summary>
        public Color PressedColor;

        public Action ReloadAction;
        public Action CoverAction;

        /// <summary>
        /// True only between a fire press and its release. It is also forced false on level cleanup
        /// and on level load, so a press cut off by a level change does not stay held.
        /// </summary>
        public bool FireInput { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            ReloadButton.onPress.Add(new EventDelegate(() => SetPressedButton(ReloadButton.GetComponent<UIWidget>(), true)));
            ReloadButton.onRelease.Add(new EventDelegate(() => SetPressedButton(ReloadButton.GetComponent<UIWidget>(), false)));
            ReloadButton.onClick.Add(new EventDelegate(()=>ReloadAction()));


            CoverButton.onClick.Add(new EventDelegate(() => CoverAction()));
            CoverButton.onPress.Add(new EventDelegate(() => SetPressedButton(CoverButton.GetComponent<UIWidget>(), true)));
            CoverButton.onRelease.Add(new EventDelegate(() => SetPressedButton(CoverButton.GetComponent<UIWidget>(), false)));

            FireButton.onPress.Add(new EventDelegate(() =>
                {
                    SetPressedButton(FireButton.GetComponent<UIWidget>(), true);
                    FireInput = true;
                }));
            FireButton.onRelease.Add(new EventDelegate(() =>
                {
                    SetPressedButton(FireButton.GetComponent<UIWidget>(),false);
                    FireInput = false;
                }));

            GameEvents.OnLevelCleanUp.Subscribe(GameEventFlag.Global,
                e => FireInput = false);

            GameEvents.OnLevelLoadComplete.Subscribe(GameEventFlag.Global, e =>
            {
                FireInput = false;
                SetVisibleButton(FireButton.gameObject, true);
                SetVisibleButton(ReloadButton.gameObject, true);
                SetVisibleButton(CoverButton.gameObject, true);
                SetPressedButton(FireButton.GetComponent<UIWidget>(), false);
            });

            // Maps the requested button to its GameObject. An enum value not listed leaves button
            // null, SetVisibleButton then skips it, and the change is still reported as succeeded.
            AckButtonActiveChange.InvokeAckAction = change =>
            {
                GameObject button = null;
                switch (change.Button)
                {
                    case BattleButtonEnum.FIRE: 
                        button = FireButton.gameObject;
                        break;
                    case BattleButtonEnum.COVER:
                        button = CoverButton.gameObject;
                        break;
                    case BattleButtonEnum.RELOAD: 
                        button = ReloadButton.gameObject;
                        break;
                }
                SetVisibleButton(button, change.IsActive);

                change.AckActionStatus = AckActionStatus.Succeded;
            };
        }

        private void SetPressedButton(UIWidget widget, bool isPresed)
        {
            widget.color = isPresed ? PressedColor : Color.white;
        }

        private void SetVisibleButton(GameObject button, bool isVisible)
        {
            if (button == null) return;

            NGUITools.SetActive(button, isVisible);
        }

        /// <summary>
        /// Unlike SetVisibleButton, this keeps the button shown. It disables its 2D collider so it
        /// cannot be touched, and greys the widget.
        /// </summary>
        public void SetActiveButton(UIWidget widget, bool isActive)
        {
            widget.GetComponent<Collider2D>().enabled = isActive;
            widget.color = isActive ? Color.white : Color.grey;
        }
    }
}

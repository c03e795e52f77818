/*
 * A toggle button for choosing a mode within a toggle group. Initialize fills in the label, icon
 * and colours from ModeToggleInitializeParams. It joins the toggle to its group and wires change
 * events both to the visual selection and to the caller's callback. It also makes the lock button
 * show a message. OnEnable, which can run before or after Initialize, re-fits anchors and icons
 * and refreshes the lock overlay from GetLockFunc.
 */
using System;
using ArrayExtension;
using Gui;
using Gui.Mono;
using UnityEngine;

namespace Gui.Mono
{
    public class ModeToggle : BasePanelObject<ModeToggle.ModeToggleInitializeParams>
    {
        /// <summary>
        /// Everything Initialize reads; the delegates are invoked without null checks, so each must
        /// be supplied.
        /// </summary>
        public class ModeToggleInitializeParams : BasePanelObjectInitializeParams
        {
            public string ButtonTextKey;
            public string IconSpriteName;
            public Color MainColor;
            public int ToggleGroup;
            public bool IsStartActive;
            public Action<bool> ToggleChangeCallback;
            public Func<bool> GetLockFunc;
            public Func<string> GetLockMesFunc;

            public ModeToggleInitializeParams(string buttonTextKey, string iconSpriteName, Color mainColor,
                int toggleGroup, bool isStartActive, Action<bool> toggleChangeCallback, Func<bool> getLockFunc,
                Func<string> getLockMesFunc)
            {
                ButtonTextKey = buttonTextKey;
                IconSpriteName = iconSpriteName;
                MainColor = mainColor;
                ToggleGroup = toggleGroup;
                IsStartActive = isStartActive;
                ToggleChangeCallback = toggleChangeCallback;
                GetLockFunc = getLockFunc;
                GetLockMesFunc = getLockMesFunc;
            }
        }

        public UILabel TextLabel;
        public UISprite[] IconEmptyDisableWidgets;
        public UISprite[] IconSprites;
        public UIWidget[] ColorizedWidgets;
        public UIWidget[] AlphaWidgets;
        public GameObject HighlightIconGameObject;
        public TweenAlpha SelectionTweenAlpha;
        public GameObject LockGroup;
        public UIButton LockButton;
        public UIToggle Toggle;

        private bool _showIcon;

        public override void Initialize(ModeToggleInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            TextLabel.text = Translator.Get(InitParams.ButtonTextKey);

            // The label's effect colour is the main colour darkened by half at 60% opacity. For
            // example, (0.8, 0.4, 0.2, 1) becomes (0.4, 0.2, 0.1, 0.6).
            var effectColor = InitParams.MainColor;
            effectColor.r *= 0.5f;
            effectColor.g *= 0.5f;
            effectColor.b *= 0.5f;
            effectColor.a *= 0.6f;
            TextLabel.effectColor = effectColor;

            // An empty or null sprite name means no icon. The icon sprites then stay as they are,
            // and the widgets in IconEmptyDisableWidgets are deactivated instead.
            _showIcon = !string.IsNullOrEmpty(InitParams.IconSpriteName);
            if (_showIcon)
            {
                IconSprites.ForEach(icon => { BaseGuiController.SetSpriteByHeight(icon, InitParams.IconSpriteName, true); });
            }
            else
            {
                IconEmptyDisableWidgets.ForEach(icon => { icon.gameObject.SetActive(false); });
            }

            ArrayExtension.ImmutableExtensions.ForEach(ColorizedWidgets, widget => { widget.color = InitParams.MainColor; });
            ArrayExtension.ImmutableExtensions.ForEach(AlphaWidgets, widget => { widget.alpha = 0.8f; });
            // Group and startsActive are set here, before any state change, so the toggle's own
            // handling of its starting state uses these values.
            Toggle.group = InitParams.ToggleGroup;
            Toggle.startsActive = InitParams.IsStartActive;
            // On each change, the visuals are updated first and then the caller's callback is
            // notified with the same Toggle.value.
            Toggle.onChange.Add(new EventDelegate(() => { Select(Toggle.value); }));
            Toggle.onChange.Add(new EventDelegate(() => { InitParams.ToggleChangeCallback(Toggle.value); }));
            // Clicking the lock overlay shows the text returned by GetLockMesFunc at that moment,
            // passing 2.5 as the duration argument.
            LockButton.onClick.Add(new EventDelegate(() => { GUICommonGodVoice.ShowText(InitParams.GetLockMesFunc(), 2.5f); }));
            // The visuals start deselected; they only switch when the toggle raises onChange.
            Select(false);
        }

        /// <summary>
        /// The highlight icon is shown only when an icon exists. The alpha tween plays forward to
        /// select and in reverse to deselect.
        /// </summary>
        public void Select(bool select)
        {
            if (_showIcon)
            {
                HighlightIconGameObject.SetActive(select);
            }

            SelectionTweenAlpha.Play(select);
        }

        private void OnEnable()
        {
            // Includes inactive children, so anchors are current even for widgets that are hidden
            // at the moment.
            foreach (var widget in GetComponentsInChildren<UIWidget>(true))
            {
                widget.UpdateAnchors();
            }
            
            foreach (var icon in IconSprites)
            {
                // Reapplies each icon's current sprite so that it is sized to its height again
                // after enabling.
                BaseGuiController.SetSpriteByHeight(icon, icon.spriteName, true);
            }
            
            // If class init
            if (InitParams != null)
            {
                // The lock state is queried again each time the object is enabled, so a lock that
                // changes takes effect the next time the toggle is shown.
                LockGroup.SetActive(InitParams.GetLockFunc());
            }
        }
    }
}

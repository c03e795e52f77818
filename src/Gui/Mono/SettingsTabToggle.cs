/*
 * A settings tab button within a toggle group. Initialize sets its translated label, its group and
 * starting state. It ties its selection panel's depth to the given parent panel, and on each
 * change it notifies the callback and plays a colour tween.
 */
using System;
using UnityEngine;

namespace Gui.Mono
{
    public class SettingsTabToggle : BasePanelObject<SettingsTabToggle.SettingsTabToggleInitializeParams>
    {
        public class SettingsTabToggleInitializeParams : BasePanelObjectInitializeParams
        {
            public string TextKey;
            public int ToggleGroup;
            public bool IsStartActive;
            public Action<bool> ChangeToggleCallback;
            public UIPanel ParentPanel;

            public SettingsTabToggleInitializeParams(string textKey, int toggleGroup, bool isStartActive,
                Action<bool> changeToggleCallback, UIPanel parentPanel)
            {
                TextKey = textKey;
                ToggleGroup = toggleGroup;
                IsStartActive = isStartActive;
                ChangeToggleCallback = changeToggleCallback;
                ParentPanel = parentPanel;
            }
        }

        public UILabel TextLabel;
        public UIToggle Toggle;
        public TweenColor TweenColor;
        public PanelDepthAssign SelectionDepthAssign;

        public override void Initialize(SettingsTabToggleInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);
            
            TextLabel.text = Translator.Get(InitParams.TextKey);
            // Through PanelDepthAssign, the selection panel keeps following the parent panel's
            // depth every frame from now on.
            SelectionDepthAssign.AssignPanel = InitParams.ParentPanel;
            Toggle.group = InitParams.ToggleGroup;
            Toggle.startsActive = InitParams.IsStartActive;
            // The callback is called without a null check, so ChangeToggleCallback must be
            // provided. It runs before the colour tween.
            Toggle.onChange.Add(new EventDelegate(() => { InitParams.ChangeToggleCallback(Toggle.value); }));
            // The tween plays forward when the tab turns on and in reverse when it turns off.
            Toggle.onChange.Add(new EventDelegate(() => { TweenColor.Play(Toggle.value); }));
        }
    }
}

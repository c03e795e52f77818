/*
 * Navigation button with an icon, a translated label, an optional click callback and an attention
 * badge. UpdateInfo calls ShowAttentionFunc again to show or hide the badge, so callers refresh it
 * when the underlying state changes.
 */
using System;
using UnityEngine;

namespace Gui.Mono
{
    public class NavigationButton : BasePanelObject<NavigationButton.NavigationButtonInitializeParams>
    {
        public UILabel ButtonLabel;
        public UISprite ButtonIcon;
        public UIButton Button;
        public GameObject  AttentionGroup;

        public override void Initialize(NavigationButtonInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            BaseGuiController.SetSprite(ButtonIcon, initializeParams.IconSpriteName, 1f);
            ButtonLabel.text = Translator.Get(initializeParams.ButtonTextKey);
            Button.onClick.Add(new EventDelegate(() =>
            {
                // The callback may be null; it is checked on each click rather than once at setup.
                if(initializeParams.ClickCallback != null) initializeParams.ClickCallback();
            }));

            UpdateInfo();
        }

        public void UpdateInfo()
        {
            // ShowAttentionFunc, unlike ClickCallback, has no null check and must be set.
            AttentionGroup.SetActive(InitParams.ShowAttentionFunc());
        }

        public class NavigationButtonInitializeParams : BasePanelObjectInitializeParams
        {
            public string IconSpriteName;
            public string ButtonTextKey;
            public Action ClickCallback;
            public Func<bool> ShowAttentionFunc;

            public NavigationButtonInitializeParams(string iconIconSpriteName, string buttonTextKey, Action clickCallback, Func<bool> showAttentionFunc)
            {
                IconSpriteName = iconIconSpriteName;
                ButtonTextKey = buttonTextKey;
                ClickCallback = clickCallback;
                ShowAttentionFunc = showAttentionFunc;
            }
        }
    }
}

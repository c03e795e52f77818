/*
 * A weapon-type filter toggle within a toggle group. Initialize sets the group and starting state
 * and shows the icon for the given weapon type, or a generic icon when none is given. Each change
 * plays a colour tween and then informs the optional click callback.
 */
using System;
using Gui;
using Gui.Mono;
using UnityEngine;

namespace Gui.Mono
{
    public class WeaponTypeToggle : BasePanelObject<WeaponTypeToggle.WeaponTypeToggleInitializeParams>
    {
        public class WeaponTypeToggleInitializeParams : BasePanelObjectInitializeParams
        {
            public int ToggleGroup;
            public bool IsStartActive;
            /// <summary>
            /// Null means the toggle stands for all weapon types.
            /// </summary>
            public WeaponType? WeaponType;
            public Action<bool> ClickCallback;

            public WeaponTypeToggleInitializeParams(int toggleGroup, bool isStartActive, WeaponType? weaponType,
                Action<bool> clickCallback)
            {
                ToggleGroup = toggleGroup;
                IsStartActive = isStartActive;
                WeaponType = weaponType;
                ClickCallback = clickCallback;
            }
        }

        public UIToggle Toggle;
        public UISprite IconSprite;
        public TweenColor TweenColor;

        public override void Initialize(WeaponTypeToggleInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);
            
            // These values are read from the argument itself; the handler below also captures the
            // argument rather than InitParams.
            Toggle.group = initializeParams.ToggleGroup;
            Toggle.startsActive = initializeParams.IsStartActive;
            if (initializeParams.WeaponType != null)
            {
                BaseGuiController.SetWeaponType(IconSprite, initializeParams.WeaponType.Value, true);
            }
            else
            {
                // With no weapon type, the fixed all-types sprite is shown instead.
                BaseGuiController.SetSpriteByHeight(IconSprite, "weaponType_all", true);
            }
            
            Toggle.onChange.Add(new EventDelegate(() =>
            {
                TweenColor.Play(Toggle.value);
                // Unlike in the other toggles, the callback here is optional and is skipped when
                // null.
                if (initializeParams.ClickCallback != null)
                {
                    initializeParams.ClickCallback(Toggle.value);
                }
            }));
        }
    }
}

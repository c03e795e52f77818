/*
 * Shows one equipped-weapon slot of the player's loadout as a selectable toggle. The weapon comes
 * from a delegate read in UpdateInfo and is passed to SetWeapon, which either fills the name,
 * icons and tint or switches to the empty look. Toggling the slot plays its highlight and reports
 * the slot to the caller. When toggled on with a weapon, it also sends that weapon to the player
 * render panel.
 */
#region

using System;
using ArrayExtension;
using UnityEngine;

#endregion

namespace Gui.Mono
{
    public class PlayerWeaponSlot : BasePanelObject<PlayerWeaponSlot.PlayerWeaponSlotInitializeParams>
    {
        public UIWidget[] MainColorWidgets;
        public float WeaponIconScale = 1f;
        public GameObject[] EmptySlotDisableObjects;

        public UILabel WeaponNameLabel;
        public UISprite WeaponIcon;
        public UILabel SlotTypeLabel;
        public UISprite WeaponTypeIcon;

        public TweenAlpha SelectionTweenAlpha;
        public UIToggle Toggle;

        public ArmorySlotWeapon Weapon { get; private set; }
        /// <summary>
        /// Captured at Initialize before any tint, and restored when the slot becomes empty.
        /// </summary>
        private Color _defaultColor;

        public override void Initialize(PlayerWeaponSlotInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);
            _defaultColor = WeaponNameLabel.color;
            Toggle.group = initializeParams.ToggleGroup;
            SlotTypeLabel.text = Translator.Get(initializeParams.SlotTypeNameKey);

            Toggle.onChange.Add(new EventDelegate(() => Select(Toggle.value)));
            // Fires on every change, on or off, passing this slot.
            Toggle.onChange.Add(new EventDelegate(() => { initializeParams.ToggleChangeCallback(this); }));
            Toggle.onChange.Add(new EventDelegate(() =>
            {
                if (Toggle.value)
                {
                    Gui.Panels.PlayerRenderPanel playerRenderPanel = GuiController.Instance.GetPanel<Panels.PlayerRenderPanel>();
                    // An empty selected slot leaves the render panel's current weapon unchanged.
                    if (Weapon == null)
                    {
                        return;
                    }
                    playerRenderPanel.SetWeapon(Weapon.WeaponTemplate.Weapon);
                }
            }));

            UpdateInfo();
            // Runs after UpdateInfo's replay of the handlers, so the highlight starts hidden even
            // if the toggle is on.
            Select(false);
        }

        public void SetWeapon(ArmorySlotWeapon weaponSlot)
        {
            Weapon = weaponSlot;
            if (weaponSlot != null)
            {
                // There is no space between the translated level prefix and the number; enhance
                // level 0 shows as level 1.
                WeaponNameLabel.text = string.Format("{0}{1} {2}", Translator.Get("menu\\lv"), weaponSlot.GetEnhanceLevel() + 1, weaponSlot.WeaponTemplate.Weapon.WeaponName);
                BaseGuiController.SetSprite(WeaponIcon, weaponSlot.WeaponTemplate.Weapon.SpriteName, WeaponIconScale);
                BaseGuiController.SetWeaponType(WeaponTypeIcon, weaponSlot.WeaponTemplate.Weapon.WeaponType, true);
                WeaponIcon.gameObject.SetActive(true);
                WeaponTypeIcon.gameObject.SetActive(true);

                // Multiplying by 0.75 also scales alpha, so each widget keeps its own alpha while
                // taking the tint.
                Color color = weaponSlot.WeaponTemplate.GetGlowColor()*0.75f;
                MainColorWidgets.ForEach(widget =>
                {
                    float alpha = widget.alpha;
                    widget.color = color;
                    widget.alpha = alpha;
                });
            }
            else
            {
                WeaponNameLabel.text = Translator.Get("inventory\\empty");
                WeaponIcon.gameObject.SetActive(false);
                WeaponTypeIcon.gameObject.SetActive(false);
                WeaponNameLabel.color = _defaultColor;
            }

            // These objects are active only while a weapon is set.
            EmptySlotDisableObjects.ForEach(obj => obj.SetActive(!(weaponSlot == null)));
        }

        public void UpdateInfo()
        {
            SetWeapon(InitParams.GetEquipedWeaponFunc());
            // Replays all three toggle handlers with the current value. A selected slot therefore
            // re-sends its weapon to the render panel, and the caller is notified again after each
            // refresh.
            Toggle.onChange.Execute();
        }

        public void Select(bool isSelect)
        {
            SelectionTweenAlpha.Play(isSelect);
        }

        public class PlayerWeaponSlotInitializeParams : BasePanelObjectInitializeParams
        {
            public int ToggleGroup;
            public string SlotTypeNameKey;
            public Func<ArmorySlotWeapon> GetEquipedWeaponFunc;
            public Action<PlayerWeaponSlot> ToggleChangeCallback;

            public PlayerWeaponSlotInitializeParams(int toggleGroup, string slotTypeNameKey, Action<PlayerWeaponSlot> toggleChangeCallback, Func<ArmorySlotWeapon> getEquipedWeaponFunc)
            {
                ToggleGroup = toggleGroup;
                SlotTypeNameKey = slotTypeNameKey;
                ToggleChangeCallback = toggleChangeCallback;
                GetEquipedWeaponFunc = getEquipedWeaponFunc;
            }
        }
    }
}

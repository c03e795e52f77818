/*
 * Builds the inventory screen once in Initialize: two equipped-weapon slots, two weapon info
 * containers, a row of weapon-type filter toggles, a pool of inventory weapon objects, player stat
 * widgets and gear objects. Selecting an equipped slot shows its weapon in one container and makes
 * it the comparison target in the other, and selecting an inventory weapon does the reverse. The
 * equip button asks Armory to put the selected inventory weapon into whichever equipped slot is
 * selected. Each show re-applies the active filter and refreshes slots, stats and gear, and each
 * hide passes the equipped weapon to the player render panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArrayExtension;
using Gui.Mono;
using UnityEngine;

namespace Gui.Panels
{
    public class InventoryPanel : BasePanel
    {
        public GameObject PrimaryWeaponSlotParent;
        public GameObject SecondaryWeaponSlotParent;
        public GameObject EquipedWeaponInfoContainerParent;
        public GameObject InventoryWeaponInfoContainerParent;
        public GameObject WeaponTypeToggleParent;
        public GameObject InventoryWeaponParent;
        public UIScrollBar ScrollBar;
        public UIButton EquipButton;
        public GameObject StatParent;
        public GameObject[] GearParents;
        /// <summary>
        /// Number of gear objects placed under each entry of GearParents: armor slot i goes under
        /// parent i / GearChildCount, so this must be positive and GearParents must hold enough
        /// parents for every armor slot.
        /// </summary>
        public int GearChildCount;

        private Gui.Mono.WeaponInfoContainer _equipedWeaponInfoContainer;
        private Gui.Mono.WeaponInfoContainer _inventoryWeaponInfoContainer;
        /// <summary>
        /// Set only when one of the two equipped slots is toggled on and null until then, in which
        /// case the equip button does nothing.
        /// </summary>
        private PlayerWeaponSlot _selectedPlayerWeaponSlot;
        /// <summary>
        /// Pool with one inventory weapon object per Armory weapon slot at Initialize;
        /// ChangeWeaponFilter fills these from the front instead of creating or destroying objects.
        /// </summary>
        private readonly List<InventoryWeaponObject> _inventoryWeaponObjectList = new List<InventoryWeaponObject>();
        private readonly List<WeaponTypeToggle> _weaponTypeToggleList = new List<WeaponTypeToggle>();
        private List<StatWidget> _statList = new List<StatWidget>();
        private List<GearObject> _gearObjectList = new List<GearObject>();

        public PlayerWeaponSlot PrimaryWeaponSlot { get; private set; }
        public PlayerWeaponSlot SecondaryWeaponSlot { get; private set; }

        public override void Initialize()
        {
            base.Initialize();

            // The background panel is attached as a sub panel of this panel.
            AddSubPanel(BaseGuiController.GetPanel<BackgroundPanel>());

            // At most one toggle within a group can be on: group 1 holds the two equipped slots,
            // group 2 the filter toggles and group 3 the inventory weapon objects.
            var toggleGroup = 1;

            PrimaryWeaponSlot = CreateWeaponSlot(PrimaryWeaponSlotParent, toggleGroup, "inventory\\primary_weapon", slot =>
            {
                if (slot.Toggle.value)
                {
                    // The equipped container shows this slot's weapon, and the inventory container
                    // compares its own weapon against it.
                    _equipedWeaponInfoContainer.SetWeapon(slot.Weapon);
                    _inventoryWeaponInfoContainer.SetCompareWeapon(slot.Weapon);
                    _selectedPlayerWeaponSlot = PrimaryWeaponSlot;
                }
            }, Armory.Instance.GetEquippedPrimaryWeaponSlot);

            SecondaryWeaponSlot = CreateWeaponSlot(SecondaryWeaponSlotParent, toggleGroup, "inventory\\secondary_weapon", slot =>
            {
                if (slot.Toggle.value)
                {
                    _equipedWeaponInfoContainer.SetWeapon(slot.Weapon);
                    _inventoryWeaponInfoContainer.SetCompareWeapon(slot.Weapon);
                    _selectedPlayerWeaponSlot = SecondaryWeaponSlot;
                }
            }, Armory.Instance.GetEquippedSecondaryWeaponSlot);

            _equipedWeaponInfoContainer = CreateWeaponInfoContainer(EquipedWeaponInfoContainerParent);
            _inventoryWeaponInfoContainer = CreateWeaponInfoContainer(InventoryWeaponInfoContainerParent);

            toggleGroup++;

            // The "all types" toggle starts active, has no single weapon type of its own, and
            // filters by all four types.
            CreateWeaponTypeToggle(toggleGroup, true, null, value =>
            {
                if (value)
                {
                    ChangeWeaponFilter(WeaponType.ASSAULT, WeaponType.MACHINEGUN, WeaponType.SHOTGUN,
                        WeaponType.SNIPER_RIFLE);
                }
            });

            CreateWeaponTypeToggle(toggleGroup, false, WeaponType.ASSAULT, value =>
            {
                if (value)
                {
                    ChangeWeaponFilter(WeaponType.ASSAULT);
                }
            });

            CreateWeaponTypeToggle(toggleGroup, false, WeaponType.MACHINEGUN, value =>
            {
                if (value)
                {
                    ChangeWeaponFilter(WeaponType.MACHINEGUN);
                }
            });

            CreateWeaponTypeToggle(toggleGroup, false, WeaponType.SHOTGUN, value =>
            {
                if (value)
                {
                    ChangeWeaponFilter(WeaponType.SHOTGUN);
                }
            });

            CreateWeaponTypeToggle(toggleGroup, false, WeaponType.SNIPER_RIFLE, value =>
            {
                if (value)
                {
                    ChangeWeaponFilter(WeaponType.SNIPER_RIFLE);
                }
            });

            WeaponTypeToggleParent.GetComponent<BaseGrid>().Reposition();

            toggleGroup++;

            // One object per weapon slot is enough for any filter, because ChangeWeaponFilter
            // fills at most one object per slot.
            for (int i = 0, count = Armory.Instance.GetWeaponSlots().Length; i < count; i++)
            {
                CreateInventoryWeaponObject(toggleGroup, false, weaponObject =>
                {
                    if (weaponObject.Toggle.value)
                    {
                        // This mirrors the slot callback: the inventory container shows the picked
                        // weapon and the equipped container compares against it.
                        _inventoryWeaponInfoContainer.SetWeapon(weaponObject.SlotWeapon);
                        _equipedWeaponInfoContainer.SetCompareWeapon(weaponObject.SlotWeapon);
                    }
                });
            }

            InventoryWeaponParent.GetComponent<UIGrid>().Reposition();

            // The widgets read their value through these delegates on each UpdateInfo, so they
            // show Armory's current health and armor rather than the values at Initialize.
            CreateStatWidget("icon_stat_heart", () => Armory.Instance.GetHealth(StatsOwnerType.PLAYER));
            CreateStatWidget("icon_stat_shield", () => Armory.Instance.GetArmor(StatsOwnerType.PLAYER));

            StatParent.GetComponent<UIGrid>().Reposition();

            var armorySlots = Armory.Instance.GetArmorSlots(StatsOwnerType.PLAYER);
            for (int i = 0, length = armorySlots.Length; i < length; i++)
            {
                // Example: with GearChildCount 3, armor slots 0-2 go under GearParents[0] and
                // slots 3-5 under GearParents[1].
                CreateGearObject(GearParents[i / GearChildCount], armorySlots[i]);
            }

            // Each gear grid is repositioned only after all gear objects have been added, so the
            // layout includes every child.
            GearParents.ForEach(parent => parent.GetComponent<UIGrid>().Reposition());

            EquipButton.onClick.Add(new EventDelegate(() =>
            {
                // Toggle group 3 keeps at most one inventory object on, so this finds that object
                // or returns null when nothing is picked.
                var selectedInventoryWeaponObject =
                    _inventoryWeaponObjectList.SingleOrDefault(weaponObject => weaponObject.Toggle.value);

                if (_selectedPlayerWeaponSlot == null || selectedInventoryWeaponObject == null)
                {
                    return;
                }

                Func<ArmorySlotWeapon, ArmoryOpResult> operation = null;

                // These two Equals checks pick the Armory equip method that matches the selected
                // slot, and operation stays null if the selection is neither slot.
                if (_selectedPlayerWeaponSlot.Equals(PrimaryWeaponSlot))
                {
                    operation = Armory.Instance.EquipMainCharacterPrimaryWeapon;
                }

                if (_selectedPlayerWeaponSlot.Equals(SecondaryWeaponSlot))
                {
                    operation = Armory.Instance.EquipMainCharacterSecondaryWeapon;
                }

                if (operation != null)
                {
                    // The result goes through Feedback along with an equip sound and an error
                    // sound, and only OK_SUCCESS leads to refreshing the slots.
                    var result = operation(selectedInventoryWeaponObject.SlotWeapon)
                        .Feedback(SoundSample.EquipSound, SoundSample.DefaultError, ArmoryPriceType.FREE);

                    if (result == ArmoryOpResult.OK_SUCCESS)
                    {
                        // Both slots are refreshed no matter which one the weapon went into.
                        PrimaryWeaponSlot.UpdateInfo();
                        SecondaryWeaponSlot.UpdateInfo();
                    }
                }
            }));

            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                var topPanel = BaseGuiController.GetPanel<TopPanel>();
                topPanel.AddPanelToStack(this);

                var playerRenderPanel = BaseGuiController.GetPanel<PlayerRenderPanel>();
                playerRenderPanel.SetAnimationParametrs(playerRenderPanel.MarketAnimationParametrs, instantAnimation: false);

                // This replays every filter toggle's onChange. Each callback acts only while its
                // toggle is on, so only the active filter runs ChangeWeaponFilter again, which
                // rebuilds the list from the current Armory purchases.
                _weaponTypeToggleList.ForEach(toggle => EventDelegateHelper.Execute(toggle.Toggle.onChange));

                PrimaryWeaponSlot.UpdateInfo();
                SecondaryWeaponSlot.UpdateInfo();
                UpdateInfo();
            });

            PreHideEvent.Subscribe(GameEventFlag.Global, info =>
            {
                var playerRenderPanel = BaseGuiController.GetPanel<PlayerRenderPanel>();

                var primaryWeaponSlot = Armory.Instance.GetEquippedPrimaryWeaponSlot();

                // Uses the equipped primary weapon and falls back to the equipped secondary weapon
                // when no primary slot is equipped.
                var weaponInfoContainer = primaryWeaponSlot != null ?
                    primaryWeaponSlot.WeaponTemplate.Weapon :
                    Armory.Instance.GetEquippedSecondaryWeaponSlot().WeaponTemplate.Weapon;

                playerRenderPanel.SetWeapon(weaponInfoContainer);
            });
        }

        /// <summary>
        /// Searches the pool in order and returns the first object whose slot weapon's template
        /// weapon equals the argument. Objects that were never given a weapon are skipped, and null
        /// is returned when nothing matches.
        /// </summary>
        public InventoryWeaponObject GetInventoryWeaponObject(WeaponInfoContainer weapon)
        {
            for (int i = 0; i < _inventoryWeaponObjectList.Count; i++)
            {
                var obj = _inventoryWeaponObjectList[i];

                if (obj.SlotWeapon == null)
                {
                    continue;
                }

                if (weapon.Equals(obj.SlotWeapon.WeaponTemplate.Weapon))
                {
                    return obj;
                }
            }

            return null;
        }

        #region UI Createing

        private PlayerWeaponSlot CreateWeaponSlot(GameObject slotParent, int toggleGroup, string slotTypeName,
            Action<PlayerWeaponSlot> callback, Func<ArmorySlotWeapon> getEquipedWeaponFunc)
        {
            var weaponSlot = NGUITools.AddChild<PlayerWeaponSlot>(slotParent, GuiController.Instance.GuiPrefabHolder.PlayerWeaponSlot.gameObject);
            weaponSlot.Initialize(new PlayerWeaponSlot.PlayerWeaponSlotInitializeParams(toggleGroup, slotTypeName, callback, getEquipedWeaponFunc));
            return weaponSlot;
        }

        private Gui.Mono.WeaponInfoContainer CreateWeaponInfoContainer(GameObject containerParent)
        {
            var container = NGUITools.AddChild<Gui.Mono.WeaponInfoContainer>(containerParent, GuiController.Instance.GuiPrefabHolder.WeaponInfoContainer.gameObject);
            container.Initialize(new Gui.Mono.WeaponInfoContainer.WeaponInfoContainerInitializeParams());
            return container;
        }

        private void CreateWeaponTypeToggle(int toggleGroup, bool isStartActive, WeaponType? weaponType,
            Action<bool> callback)
        {
            var toggle = NGUITools.AddChild<WeaponTypeToggle>(WeaponTypeToggleParent, GuiController.Instance.GuiPrefabHolder.WeaponTypeToggle.gameObject);
            toggle.Initialize(new WeaponTypeToggle.WeaponTypeToggleInitializeParams(toggleGroup, isStartActive,
                weaponType, callback));
            _weaponTypeToggleList.Add(toggle);
        }

        private void CreateInventoryWeaponObject(int toggleGroup, bool isStartActive,
            Action<InventoryWeaponObject> callback)
        {
            var weaponObject = NGUITools.AddChild<InventoryWeaponObject>(InventoryWeaponParent, GuiController.Instance.GuiPrefabHolder.InventoryWeaponObject.gameObject);
            weaponObject.Initialize(new InventoryWeaponObject.InventoryWeaponObjectInitializeParams(toggleGroup, isStartActive,
                callback));
            _inventoryWeaponObjectList.Add(weaponObject);
        }

        private void CreateStatWidget(string spriteName, Func<int> getValueFunc)
        {
            var widget = NGUITools.AddChild<StatWidget>(StatParent, GuiController.Instance.GuiPrefabHolder.StatWidget.gameObject);
            widget.Initialize(new StatWidget.StatWidgetInitializeParams(spriteName, getValueFunc));
            _statList.Add(widget);
        }

        private void CreateGearObject(GameObject parent, ArmorySlotArmor armorSlot)
        {
            var gearObject = NGUITools.AddChild<GearObject>(parent, GuiController.Instance.GuiPrefabHolder.GearObject.gameObject);
            gearObject.Initialize(new GearObject.GearObjectInitializeParams(() => armorSlot));
            _gearObjectList.Add(gearObject);
        }

        #endregion

        /// <summary>
        /// Clears state before refilling: it resets the scroll position, hides the inventory info
        /// container, deactivates and untoggles every pooled object, and clears the equipped
        /// container's comparison, so no old selection survives a filter change.
        /// </summary>
        private void ChangeWeaponFilter(params WeaponType[] weaponType)
        {
            ScrollBar.value = 0;
            _inventoryWeaponInfoContainer.SetVisible(false);
            _inventoryWeaponObjectList.ForEach(weaponObject =>
            {
                weaponObject.SetActive(false);
                // Turning a toggle off this way starts no selection work, because the inventory
                // callback acts only when the toggle is on.
                weaponObject.Toggle.value = false;
            });
            _equipedWeaponInfoContainer.SetCompareWeapon(null);

            var weaponSlots = Armory.Instance.GetWeaponSlots();

            // i counts matches and indexes the pool, so the n-th bought weapon of a listed type
            // goes into object n. Example: filtering SHOTGUN over slots [bought assault, bought
            // shotgun, unbought shotgun] fills only object 0, with the bought shotgun.
            int i = 0;
            foreach (var weaponSlot in weaponSlots)
            {
                if (!weaponSlot.IsBuyed())
                {
                    continue;
                }

                if (!weaponType.Contains(weaponSlot.WeaponTemplate.Weapon.WeaponType))
                {
                    continue;
                }

                // i grows at most once per slot, so it stays inside the pool as long as the slot
                // count matches the count used in Initialize.
                var obj = _inventoryWeaponObjectList[i];

                obj.SetWeapon(weaponSlot);
                obj.SetActive(true);

                i++;
            }

            InventoryWeaponParent.GetComponent<UIGrid>().Reposition();
        }

        /// <summary>
        /// Refreshes the stats and gear; weapon slots are refreshed on show and after equipping.
        /// </summary>
        public void UpdateInfo()
        {
            _statList.ForEach(stat => stat.UpdateInfo());
            _gearObjectList.ForEach(gear => gear.UpdateInfo());
        }
    }
}

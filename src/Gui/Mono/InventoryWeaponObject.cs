/*
 * Shows one armory weapon slot as a toggleable inventory card. Initialize wires the NGUI toggle
 * and builds the row of tier stars. SetWeapon then stores an ArmorySlotWeapon, and UpdateInfo
 * fills the labels, icon, stars and colours from it. Each toggle change plays the selection tween
 * and calls the optional callback; when the toggle turns on and a weapon is set, it also shows
 * that weapon on the PlayerRenderPanel. The star count comes from a static maxTier that all
 * instances share, computed from the armory on first use. Initialize must run before SetWeapon,
 * because UpdateInfo walks the star list that Initialize fills.
 */
namespace Gui.Mono
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ArrayExtension;
    using UnityEngine;

    public class InventoryWeaponObject : BasePanelObject<InventoryWeaponObject.InventoryWeaponObjectInitializeParams>
    {
        public UIWidget[] MainColorWidgets;
        public UISprite[] FrameSprites;
        public UILabel NameLabel;

        public GameObject LevelGroup;
        public UILabel LevelLabel;
        public UIAtlas DefaultAtlas;

        public GameObject BlueprintGroup;
        public UILabel BlueprintLabel;
        public UIAtlas BlueprintAtlas;
        public Color BlueprintIconColor;

        public GameObject TierStarObject;

        public UILabel DamageLabel;
        public UILabel QualityLabel;

        public UISprite IconSprite;
        public UISprite TypeIconSprite;

        public TweenAlpha SelectionTweenAlpha;

        public UIToggle Toggle;

        /// <summary>
        /// Shared by all instances: the highest template Tier plus one across the armory's weapon
        /// slots, which is also the number of tier stars each card builds; zero means not yet
        /// computed.
        /// </summary>
        private static int maxTier = 0;

        /// <summary>
        /// The template star followed by its clones, in the order the grid lays them out.
        /// </summary>
        private List<GameObject> _tierStarObjects = new List<GameObject>();

        public ArmorySlotWeapon SlotWeapon { get; private set; }

        public override void Initialize(InventoryWeaponObjectInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            Toggle.group = initializeParams.ToggleGroup;
            Toggle.startsActive = initializeParams.IsStartActive;
            // Lets a selected card in the group be switched off so that no card is active.
            Toggle.optionCanBeNone = true;
            // Three handlers run on every toggle change, in the order added: the selection tween,
            // the caller's callback, then the render preview.
            Toggle.onChange.Add(new EventDelegate(() => { Select(Toggle.value); }));
            Toggle.onChange.Add(new EventDelegate(() =>
                {
                    if (initializeParams.ToggleChangeCallback != null)
                    {
                        initializeParams.ToggleChangeCallback(this);
                    }
                }));
            Toggle.onChange.Add(new EventDelegate(() =>
                {
                    if (Toggle.value)
                    {
                        var renderPanel = GuiController.Instance.GetPanel<Gui.Panels.PlayerRenderPanel>();
                        // Before SetWeapon has run there is nothing to preview, so turning the
                        // toggle on only plays the tween and the callback.
                        if (this.SlotWeapon == null)
                        {
                            return;
                        }
                        renderPanel.SetWeapon(this.SlotWeapon.WeaponTemplate.Weapon);
                    }
                }));

            // Only the first card to initialize computes this; later cards reuse the cached value.
            // Tiers are zero-based, so a highest Tier of 4 gives 5 stars.
            if (maxTier < 1)
            {
                maxTier = Armory.Instance.GetWeaponSlots().Max(slot => slot.WeaponTemplate.Tier+1);
            }

            _tierStarObjects.Add(TierStarObject);
            var starParentGameObject = TierStarObject.transform.parent.gameObject;
            // Starts at 1 because the existing TierStarObject is already the first star, giving
            // maxTier stars in total.
            for (int i = 1; i < maxTier; i++)
            {
                _tierStarObjects.Add(NGUITools.AddChild(starParentGameObject, TierStarObject));
            }
            starParentGameObject.GetComponent<UIGrid>().Reposition();

            // Cards start hidden and unselected until a weapon is assigned.
            SetActive(false);

            Select(false);
        }

        public void SetWeapon(ArmorySlotWeapon slotWeapon)
        {
            this.SlotWeapon = slotWeapon;
            UpdateInfo();
        }

        private void UpdateInfo()
        {
            this.NameLabel.text = SlotWeapon.WeaponTemplate.Weapon.WeaponName;

            var isBlueprintSlot = this.SlotWeapon.IsBlueprint();
            this.LevelGroup.SetActive(!isBlueprintSlot);
            this.BlueprintGroup.SetActive(isBlueprintSlot);
            var usedAtlas = this.DefaultAtlas;
            var usedColor = Color.white;
            if (isBlueprintSlot)
            {
                usedAtlas = this.BlueprintAtlas;
                usedColor = this.BlueprintIconColor;
                this.BlueprintLabel.text = string.Format(Translator.Get("inventory\\blueprint"), this.SlotWeapon.GetBlueprintLevel(), this.SlotWeapon.GetBlueprintLevelMax());
            }
            else
            {
                // The enhance level is zero-based, so level 0 shows as the lv prefix followed by
                // 1.
                this.LevelLabel.text = string.Format("{0}{1}", Translator.Get("menu\\lv"), this.SlotWeapon.GetEnhanceLevel() + 1);
            }

            for (int i = this._tierStarObjects.Count - 1; i >= 0; i--)
            {
                // Only the last Tier + 1 stars stay active: with 5 stars and Tier 2, index is 2,
                // so stars 2, 3 and 4 show while 0 and 1 are hidden.
                var index = this._tierStarObjects.Count - (this.SlotWeapon.WeaponTemplate.Tier + 1);
                _tierStarObjects[i].SetActive(i > index - 1);
            }

            this.IconSprite.atlas = usedAtlas;
            GuiController.SetSpriteByHeight(this.IconSprite, SlotWeapon.WeaponTemplate.Weapon.SpriteName);
            this.IconSprite.color = usedColor;

            this.DamageLabel.text = SlotWeapon.GetPower().ToString();
            GuiController.SetWeaponType(TypeIconSprite, SlotWeapon.WeaponTemplate.Weapon.WeaponType);

            this.QualityLabel.text = SlotWeapon.WeaponTemplate.GetRarityName();

            Color glowingColor = SlotWeapon.WeaponTemplate.GetGlowColor();
            // Multiplying a Color also scales its alpha, so each widget's own alpha is saved and
            // restored below, keeping only the dimmed hue.
            glowingColor = glowingColor * 0.75f;
            this.MainColorWidgets.ForEach(widget =>
            {
                var alpha = widget.color.a;
                widget.color = glowingColor;
                widget.alpha = alpha;
            });

            // Passes the toggle's onChange list, which holds the handlers added in Initialize, to
            // EventDelegateHelper.Execute after the card has been refreshed.
            EventDelegateHelper.Execute(this.Toggle.onChange);
        }

        public void SetActive(bool isActive)
        {
            this.gameObject.SetActive(isActive);
        }

        public void Select(bool isSelected)
        {
            this.SelectionTweenAlpha.Play(isSelected);
        }

        public class InventoryWeaponObjectInitializeParams : BasePanelObjectInitializeParams
        {
            public int ToggleGroup;
            public bool IsStartActive;
            public Action<InventoryWeaponObject> ToggleChangeCallback;

            public InventoryWeaponObjectInitializeParams(int toggleGroup, bool isStartActive, Action<InventoryWeaponObject> callback)
            {
                this.ToggleGroup = toggleGroup;
                this.IsStartActive = isStartActive;
                this.ToggleChangeCallback = callback;
            }
        }
    }
}
